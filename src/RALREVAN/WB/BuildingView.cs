/*
 * Declares the visual contract for a building: placement and state-driven visuals, bubble view
 * registration, showing or hiding named visuals, and refreshing art for a config index at a grid
 * location.
 */
using UnityEngine;

namespace RALREVAN.WB
{
    public abstract class BuildingView
    {
        public abstract void SetVisualState_Placing();
        public abstract void SetVisualStateFromObjectState(BuildingState eState, int iCurrentLevelOrNewLevelIfUpgrading = 0, bool bCreateVFX = true, bool bHandleStateChange = true);

        public abstract void RegisterBubbleView(BubbleView pBubbleView);
        public abstract void UnregisterBubbleView(BubbleView pBubbleView);

        public abstract void ShowVisuals(string strVisualID);
        public abstract void HideVisuals(string strVisualID);

        public abstract void RefreshArtConfig(int iArtConfigIndex, Vector2i vGridLocation, bool bFlipped, bool bForceRecreateVisuals = false);
    }
}
