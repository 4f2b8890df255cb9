/*
 * Gates and redirects the level-up presentation. IsReady holds it back while the board game, decal
 * selection, a pending decal menu or a tutorial would clash, or while the HUD is transitioned off.
 * ModifyDoober sends a resource doober to its landmark building.
 */
using SimpleJSON;

using RALREVAN;
using RALREVAN.TK2D;

using RALREVAN.WB;

namespace Game
{
    public class Menu_LevelUp:RALREVAN.WB.Menu_LevelUp
    {
        public Menu_LevelUp()
            : base()
        {
        }

        public override bool IsReady(string strXPResourceCode)
        {
            // During initialization the presentation may still go ahead once the tuning change
            // manager allows it. The base check runs last, so it is reached only after every game
            // check passes.
            return !BoardGamePresentation.Get.IsShowing &&
                   !HUD.Get.TransitionedOff &&
                   (!GameLogic.Get.IsInitializing || TuningChangeManager.Get.ReadyToAllowLevelUpPresentation()) &&
                   !Menu_DecalSelection.Get.Showing &&
                   !BuildingUpgradePresentation.Get.DecalSelectionMenuPending &&
                   !TutorialManager.Get.ShouldDelayLevelUpPresentation() && base.IsReady(strXPResourceCode);
        }

        protected override void ModifyDoober(RALREVAN.WB.ResourceDoober pDoober)
        {
            base.ModifyDoober(pDoober);

            BuildingObject pLandmarkBuilding = WorldObjectOrganizer.Get.GetLandmarkBuilding(pDoober.ResourceCode);
            // Resources with no landmark building keep the destination the base class gave them.
            if (pLandmarkBuilding != null)
            {
                pDoober.SetScreenLocationDestination(WorldView.Get.GetScreenPositionFromGridLocation(pLandmarkBuilding.GridLocation.ToV2()));
            }
        }
    }
}
