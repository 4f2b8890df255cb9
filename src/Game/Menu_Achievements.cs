using RALREVAN.WB;

namespace Game
{
    /// <summary>
    /// The achievements menu of the game's bank: a collected step reward tells the bank, whose
    /// reward bubble and HUD event go once no completed step is left to collect.
    /// </summary>
    public class Menu_Achievements : RALREVAN.WB.Menu_Achievements
    {
        public override void Notify_AchievementRewardCollected()
        {
            BuildingObject_Game pBankBuilding = WorldObjectOrganizer.Get.GetLandmarkBuilding("Bank") as BuildingObject_Game;
            if (pBankBuilding != null)
            {
                pBankBuilding.Notify_AchievementRewardCollected();
            }
        }
    }
}
