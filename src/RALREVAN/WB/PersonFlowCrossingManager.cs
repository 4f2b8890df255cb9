/*
 * Singleton that links the crossings of every building and then every road to their neighbours,
 * passing true for buildings and false for roads; what that flag changes belongs to
 * ConnectCrossingsToNeighbors.
 */
using RALREVAN.Util;
using UnityEngine;

namespace RALREVAN.WB
{
  public class PersonFlowCrossingManager : GameComponent
  {
    private static PersonFlowCrossingManager s_instance;

    public PersonFlowCrossingManager()
    {
      s_instance = this;
    }

    public static PersonFlowCrossingManager Get
    {
      get { return s_instance; }
    }

    ~PersonFlowCrossingManager()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    public void InitAllWalkableWorldObjects()
    {
      foreach (BuildingObject pBuilding in WorldObjectOrganizer.Get.Buildings)
      {
        pBuilding.ConnectCrossingsToNeighbors(true);
      }

      foreach (RoadObject pRoad in WorldObjectOrganizer.Get.Roads)
      {
        pRoad.ConnectCrossingsToNeighbors(false);
      }
    }
  }
}
