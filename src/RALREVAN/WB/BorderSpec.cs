namespace RALREVAN.WB
{
    /// <summary>
    /// The one spec all border objects share; the base spec builds it from no properties.
    /// </summary>
    public class BorderSpec : WorldObjectSpec
    {
        public BorderSpec() : base(null)
        {
        }
    }
}
