/*
 * Game-side world object manager that saves roads, static objects, clearables and sorted draw
 * depths under separate save context values and restores the sorted depths. After depths are
 * recomputed, it requests a save with the same value the sorted writer uses, so the new depths
 * persist. Restoring sets MustReSort when a saved object can no longer be found.
 */
using UnityEngine;
using Google.Protobuf;

using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using Proto.Structure;

namespace Game
{
  public class WorldObjectManager : RALREVAN.WB2D.WorldObjectManager
  {
    public WorldObjectManager() : base()
    {
      s_instance = this;
    }

    public static new WorldObjectManager Get
    {
      get
      {
        return s_instance;
      }
    }

    ~WorldObjectManager()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }


    public void WriteToRestoreCode_Roads(IMessage pMessage, int iMode)
    {
      WriteWorldObjectsToSaveContext(pMessage, iMode, 19);
    }

    public void WriteToRestoreCode_Static(IMessage pMessage, int iMode)
    {
      WriteWorldObjectsToSaveContext(pMessage, iMode, 20);
    }

    public void WriteToRestoreCode_Clearables(IMessage pMessage, int iMode)
    {
      WriteWorldObjectsToSaveContext(pMessage, iMode, 21);
    }

    public void WriteToRestoreCode_Sorted(IMessage pMessage, int iMode)
    {
      WriteSortedObjectsToSaveContext(pMessage, iMode, 22);
    }

    public void ReadSortedFromRestoreCode(IMessage pMessage, int iMode)
    {
      // The flag starts at false so that only a missing object in this data triggers a re-sort; it
      // is set on the instance registered in Get.
      Get.MustReSort = false;
      WorldObjectManagerData_SortedObjects pData = pMessage as WorldObjectManagerData_SortedObjects;
      for (int i = 0; i < pData.Objects.Count; ++i)
      {
        SortedObjectData pObjectData = pData.Objects[i];
        RALREVAN.WB.WorldObject pObject = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(pObjectData.ObjectIDInstance);
        if (null != pObject)
        {
          // The saved depth is reapplied to the instance found by its unique instance ID.
          pObject.MacroSortingDepth = pObjectData.MacroDepth;
        }
        else
        {
          Get.MustReSort = true;
        }
      }
    }

    public override void ResolveAllObjectDepths()
    {
      base.ResolveAllObjectDepths();
      // This passes the same context value as WriteToRestoreCode_Sorted, so the freshly resolved
      // depths are what gets saved.
      GameSaver.Get.RequestSave(22);
    }

    protected void WriteSortedObjectsToSaveContext(IMessage pMessage, int iMode, int iWorldObjectSaveContext)
    {
      WorldObjectManagerData_SortedObjects pData = pMessage as WorldObjectManagerData_SortedObjects;

      // A null sorted list writes nothing, and entries that are not a WorldObject are skipped.
      if (null != m_lst_pSortedObjects)
      {
        int iCount = m_lst_pSortedObjects.Count;
        for (int i = 0; i < iCount; ++i)
        {
          RALREVAN.WB.WorldObject pObject = m_lst_pSortedObjects[i] as RALREVAN.WB.WorldObject;
          if (null != pObject)
          {
            SortedObjectData pObjectData = new SortedObjectData();

            pObjectData.ObjectIDInstance = pObject.UniqueInstanceID;
            pObjectData.MacroDepth = pObject.MacroSortingDepth;

            pData.Objects.Add(pObjectData);
          }
        }
      }
    }
    
    private static new WorldObjectManager s_instance = null;
  }

}
