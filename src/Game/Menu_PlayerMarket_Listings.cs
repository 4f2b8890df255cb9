/*
 * Tints each player-market listing's background by the seller's level, which is derived from the
 * seller's XP.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace Game
{
    public class Menu_PlayerMarket_Listings : RALREVAN.WB.Menu_PlayerMarket_Listings
    {
        private static Menu_PlayerMarket_Listings s_instance;
        public Menu_PlayerMarket_Listings() { s_instance = this; }

        public static Menu_PlayerMarket_Listings Get
		{
			get
			{
				return s_instance;
			}
		}

        ~Menu_PlayerMarket_Listings() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

        protected override void ModifyListingEntry(RALREVAN.WB.MenuEntry_Listings_Listing pMenuEntry)
        {
            // The seller's raw XP is converted to a level on the "xp" track, and the colour is
            // looked up by that level, not by the XP.
            int iLevel = LevelRequirementsManager.Get.GetLevelForExperience(pMenuEntry.SaleInfo.SellerXp, "xp");
            pMenuEntry.SetNetworkBackgroundColor(GameUtility.GetColorForLevel("Menu_XP_Background", iLevel));
        }
    }
}
