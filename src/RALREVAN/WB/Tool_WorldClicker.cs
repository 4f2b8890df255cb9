/*
 * Tool that detects double taps on empty ground while inactive, and may run while visiting or
 * alongside active tools.
 */
using UnityEngine;
namespace RALREVAN.WB {
  public class Tool_WorldClicker : Tool {
    /// <summary>
    /// -1 means idle; a click on empty ground restarts the timer at 0, and Update advances it by
    /// the frame time.
    /// </summary>
    private float m_fClickTimer = -1f;
    private bool m_bHandleDoubleTap = false;
    public Tool_WorldClicker() {
    }
    public override void Update(float fDeltaTime, bool bActiveTool) {
      if (m_fClickTimer >= 0f) {
        m_fClickTimer += fDeltaTime;
      }
      // The double-tap flag lasts only until the next Update.
      if (m_bHandleDoubleTap) {
        m_bHandleDoubleTap = false;
      }
      base.Update(fDeltaTime, bActiveTool);
    }
    public override bool Handle_TouchClickAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation) {
      WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(vPreciseGridLocation.ToV2I(), true);
      // Clicks on a touchable object leave the timer untouched.
      if (pWorldObject == null) {
        // Example: with Time_DoubleTap at 0.3, two empty clicks 0.2 apart set the flag, while
        // clicks 0.4 apart just restart the timer.
        if (m_fClickTimer >= 0f && m_fClickTimer < JSONData.Get.Tuning_WB.WorldView.ScaleReset.Time_DoubleTap) {
          m_bHandleDoubleTap = true;
          m_fClickTimer = -1f;
        } else {
          m_fClickTimer = 0f;
        }
      }

      return base.Handle_TouchClickAtGridLocation_WhenInactive(vTouchLocation, vPreciseGridLocation);
    }
    public override bool AllowInactiveFunctionsWhenVisiting() {
      return true;
    }
    public override bool AllowInactiveFunctionsWithActiveTools() {
      return true;
    }
  }
}
