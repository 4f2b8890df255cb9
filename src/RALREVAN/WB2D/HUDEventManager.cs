/*
 * Adds the 2D camera move for HUD events. A building's zoom level becomes a world scale, and the
 * centre of its footprint becomes the target for WorldView's scale-and-move coroutine. Get returns
 * the most recently constructed instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
  /// <summary>
  /// 2D specialization of the HUD event manager
  /// </summary>
  public class HUDEventManager : RALREVAN.WB.HUDEventManager
  {
  #region -- Singleton
    private static HUDEventManager s_instance;
    public HUDEventManager()
    {
      s_instance = this;
    }
    static HUDEventManager()
    {

    }
    public new static HUDEventManager Get
    {
      get { return s_instance; }
    }
    ~HUDEventManager()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }
  #endregion
  
    
  #region -- Protected Methods
    protected override IEnumerator MoveViewToBuilding(BuildingObject pBuilding, float fZoomLevel)
    {
      // With a null building the coroutine ends at once and the view does not move.
      if (pBuilding != null)
      {
        float fEndScale = WorldView.Get.GetWorldScaleFromZoomLevel(fZoomLevel);

        // Targets the centre of the footprint: GridLocation (4,6) with current size (2,3) gives
        // (4+1, 6+1.5) = (5, 7.5).
        Vector2 vGridLocation = (pBuilding.GridLocation.ToV2() + 0.5f * pBuilding.GetCurrentSize().ToV2F());

        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(WorldView.Get.Handle_ScaleAndMoveToLocation(fEndScale, vGridLocation, "HUDEventIcon"), ""));
      }
    }
  #endregion
  }
}
