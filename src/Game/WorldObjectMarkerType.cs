/*
 * Marker type names for world objects. Most markers come with a `_Ground` partner for the
 * ground-level version. The monorail entrances instead use identifier-style values with no spaces.
 */
using RALREVAN;
using RALREVAN.WB2D;

//**********************************************************************
//**********************************************************************
namespace Game
{
	public class WorldObjectMarkerType
	{
		public const string DownArrow = "Down Arrow";
		public const string DownArrow_Ground = "Down Arrow On Ground";

		public const string SideArrow = "Side Arrow";
		public const string SideArrow_Ground = "Side Arrow On Ground";

		public const string StructureBuilt = "Structure Built Doober";
		/// <summary>
		/// The ground partner here is named as a shadow, not with `On Ground` or `Ground`.
		/// </summary>
		public const string StructureBuilt_Ground = "Structure Built Doober Shadow";

		public const string PartyIcon = "Party Icon";
		public const string PartyIcon_Ground = "Party Icon Ground";

		public const string PartyFavor = "Party Favor";
		public const string PartyFavor_Ground = "Party Favor Ground";

		// Monorail
		public const string MonorailEntrance_A = "MonorailEntrance_A";
		public const string MonorailEntrance_B = "MonorailEntrance_B";
	}
}
