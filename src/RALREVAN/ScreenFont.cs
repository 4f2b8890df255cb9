/*
 * A ScreenString whose resolved value is read as Font. Its Clone copies both cached strings
 * through the inherited protected accessors.
 */
namespace RALREVAN
{
	public class ScreenFont : ScreenString
	{
        public ScreenFont() : base() { }
        public ScreenFont(bool callBasePost) : base(callBasePost) { }

        public string Font
		{
			get
			{
				return String;
			}
		}

		public new ScreenFont Clone()
		{
			ScreenFont clone = new ScreenFont();

			clone.Landscape_Value = Landscape_Value;
			clone.Portrait_Value = Portrait_Value;

			return clone;
		}
	}
}
