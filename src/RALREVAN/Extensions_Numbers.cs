/*
 * Lets floats and longs call the Util.Math and Util.Text helpers with method syntax. Each wrapper
 * passes its arguments on unchanged, so all behaviour comes from those helpers.
 */
namespace RALREVAN
{
	public static class Extensions_Numbers
	{
		public static float GetClampedValue_0To1(this float fValue)
		{
			return Util.Math.GetClampedValue_0To1(fValue);
		}

		public static float MapToSinusoid(this float fRatio, float fExponent, Util.Math.SinusoidShape eShape = Util.Math.SinusoidShape.NONE)
		{
			return Util.Math.MapToSinusoid(fRatio, fExponent, eShape);
		}

		public static string ConvertToStringWithDecimalSeparators(this long iValue)
		{
			return Util.Text.ConvertToStringWithDecimalSeparators(iValue);
		}

		public static string GetAbbreviatedNumber(this long iValue)
		{
			return Util.Text.GetAbbreviatedNumber(iValue);
		}
	}
}
