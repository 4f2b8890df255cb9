/*
 * Touch group names for bubble objects. Each value drops the `Bubble_` prefix of its constant's
 * name.
 */
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using RALREVAN.TK2D;

//**********************************************************************
//**********************************************************************
namespace Game
{
	public class TouchGroups
	{
		// bubbles
		public const string Bubble_Ship_HelpFlag = "Ship_HelpFlag";
		public const string Bubble_Building_DownArrow = "Building_DownArrow";
		public const string Bubble_Person_DownArrow = "Person_DownArrow";
		public const string Bubble_StarterPerson_Award = "StarterPerson_Award";
		public const string Bubble_PartyIcon = "PartyIcon";
		public const string Bubble_PartyFavor = "PartyFavor";
	}
}
