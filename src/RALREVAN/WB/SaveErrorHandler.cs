/*
 * Records world objects and residents that could not be restored from a save, then rebuilds them
 * in PostRestore once loading is done. Add calls only queue data: failed world objects go into a
 * list, and a failed person sets a flag only when IsPersonResident accepts its type. PostRestore
 * places each queued object that has an ID and an on-map location, then clears the list. If the
 * flag is set, it gives a resident to every building that should have residents but has none.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
  public class SaveErrorHandler : GameComponent
  {
    private static SaveErrorHandler s_instance;

    /// <summary>
    /// The newest constructed instance becomes the one returned by Get. The finalizer clears it
    /// only if it still points to itself, so an older instance being collected leaves a newer one
    /// in place.
    /// </summary>
    public SaveErrorHandler()
    {
      s_instance = this;
    }

    ~SaveErrorHandler()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    public static SaveErrorHandler Get
    {
      get
      {
        return s_instance;
      }
    }

    public struct FailedObjectData
    {
      public string UniqueWorldObjectID;
      public bool Flipped;
      public Vector2i GridLocation;
    }

    /// <summary>
    /// Only queues the entry, so nothing changes in the world until PostRestore runs; this base
    /// version returns true every time.
    /// </summary>
    public virtual bool AddFailedWorldObjectData(string strUniqueWorldObjectID, bool bFlipped, Vector2i vGridLocation)
    {
      FailedObjectData data = new FailedObjectData();

      data.UniqueWorldObjectID = strUniqueWorldObjectID;
      data.Flipped = bFlipped;
      data.GridLocation = vGridLocation;

      m_lst_pFailedWorldObjects.Add( data );

      return true;
    }

    /// <summary>
    /// The person ID is not kept; only whether a resident pass is needed.
    /// </summary>
    public virtual void AddFailedPersonData(string strUniquePersonID, int iPersonType)
    {
      if (IsPersonResident(iPersonType))
      {
        m_bCheckForReplaceResidents = true;
      }
    }

    public virtual void PostRestore()
    {
      // replace any failed world objects
      for (int i = 0; i < m_lst_pFailedWorldObjects.Count; i++)
      {
        FailedObjectData pFailedData = m_lst_pFailedWorldObjects[i];

        // Entries with an empty ID or an off-map location are not placed, and the Clear below
        // drops them.
        if (!string.IsNullOrEmpty(pFailedData.UniqueWorldObjectID) && WorldMap.Get.IsTileOnMap(pFailedData.GridLocation))
        {
          ReplaceFailedWorldObject(pFailedData);
        }
      }

      m_lst_pFailedWorldObjects.Clear();

      if (m_bCheckForReplaceResidents)
      {
        // Resetting the flag first means a repeated PostRestore does not spawn residents twice.
        m_bCheckForReplaceResidents = false;
        TryReplaceResidents();
      }
    }

    // protected functions

    protected virtual void ReplaceFailedWorldObject(FailedObjectData pObjectData)
    {
      WorldObjectSpec pObjectSpec = WorldObjectSpecManager.Get.GetWorldObjectSpec(pObjectData.UniqueWorldObjectID);

      WorldObject pNewWorldObject = WorldObjectFactory.Get.CreateWorldObject(pObjectSpec);

      WorldObjectManager.Get.AddWorldObjectAtLocation(pNewWorldObject, pObjectData.GridLocation, pObjectData.Flipped, true, false);

      ( pNewWorldObject as WorldObject_Walkable ).ConnectCrossingsToNeighbors(true);

      EventHandler.Get.Notify_WorldObjectAdded(pNewWorldObject);

      BuildingObject pBuilding = pNewWorldObject as BuildingObject;

      if (pBuilding != null)
      {
        // hurry the construction so these can be occupied
        pBuilding.Hurry();
        pBuilding.FinishConstruction(true, true);
      }
    }

    protected virtual void TryReplaceResidents()
    {
      List<BuildingObject> pBuildings = WorldObjectOrganizer.Get.Buildings;

      for (int i = 0; i < pBuildings.Count; i++)
      {
        BuildingObject pBuilding = pBuildings[i];

        BuildingSpec pBuildingSpec = pBuilding.Spec as BuildingSpec;

        if (pBuildingSpec.ShouldSpawnResidents)
        {
          // A null resident list counts as empty, so each such building gets one CreateResident
          // call.
          if (pBuilding.Residents == null || pBuilding.Residents.Count == 0)
          {
            PersonManager.Get.CreateResident( pBuilding, null );
          }
        }
      }
    }

    /// <summary>
    /// This base version returns false, so AddFailedPersonData never sets the resident flag unless
    /// a subclass overrides this.
    /// </summary>
    protected virtual bool IsPersonResident(int iPersonType)
    {
      return false;
    }


    // Members

    private List<FailedObjectData> m_lst_pFailedWorldObjects = new List<FailedObjectData>();

    private bool m_bCheckForReplaceResidents = false;
  }
}
