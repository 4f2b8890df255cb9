/*
 * Holds two text configurations, for shared button text and building placeholder text, using the
 * JSON_TextConfig type imported from RALREVANText.
 */
using RALREVAN.Util;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.NeedleGuage;
using static RALREVAN.TK2D.RALREVANText;
using static RALREVAN.TK2D.ProgressBar;

namespace RALREVAN.WB
{
	public class JSON_FontMap_WB:JSON_Base
	{
		public JSON_TextConfig TextConfig_SharedButtonText;
		public JSON_TextConfig TextConfig_BuildingPlaceholderText;
	}
}
