/*
 * Keeps buildings taken out of the world so they can be placed again later. Manual storage is one
 * list limited by a capacity that can be raised. Auto storage is a set of lists grouped by world
 * object ID. Every add, remove or capacity change asks for a save of the WorldState context. The
 * restore-code methods turn both stores and the capacity into bytes inside WorldStateContextData
 * and back. Initialize must run before the capacity checks, because it loads the config that
 * CanIncreaseStorage reads.
 */
using Google.Protobuf;
namespace RALREVAN.WB {
public class BuildingStorageManager : GameComponent
{
    #region Members
    private static BuildingStorageManager s_instance = null;

    /// <summary>
    /// Starts at the config's StartingStorageLimit and rises by one per IncreaseStorage; a restore
    /// code can overwrite it.
    /// </summary>
    private int m_iCurrentMaxCapacity = default;

    private JSON_Tuning_WB.JSON_BuildingStorageData m_pConfig = null;

    /// <summary>
    /// The index that callers pass for auto storage is a position inside the list for one ID, not
    /// across all IDs.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<BuildingStorageData>> m_dct_strObjectID_to_lst_pAutoStoredBuildings = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<BuildingStorageData>>();
    /// <summary>
    /// Callers address entries by their position in this list, so its order is part of the
    /// contract.
    /// </summary>
    private System.Collections.Generic.List<BuildingStorageData> m_lst_pManuallyStoredBuildings = new System.Collections.Generic.List<BuildingStorageData>();
    #endregion

    #region Properties
    public static BuildingStorageManager Get => s_instance;

    /// <summary>
    /// Returns the live list itself, so edits made through it skip RequestSave.
    /// </summary>
    public System.Collections.Generic.List<BuildingStorageData> ManuallyStoredBuildingData => m_lst_pManuallyStoredBuildings;

    public int CurrentMaxCapacity => m_iCurrentMaxCapacity;
    #endregion

    public BuildingStorageManager() {
        s_instance = this;
    }

    /// <summary>
    /// Clears the static slot only if it still points here, so a newer instance is never unset.
    /// </summary>
    ~BuildingStorageManager() {
        if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    #region Initialization
    public void Initialize() {
        m_pConfig = JSONData.Get.Tuning_WB.BuildingStorageData;
        m_iCurrentMaxCapacity = m_pConfig.StartingStorageLimit;
    }

    /// <summary>
    /// Empties both stores but leaves the capacity and config as they are.
    /// </summary>
    public void Shutdown() {
        m_lst_pManuallyStoredBuildings.Clear();
        m_dct_strObjectID_to_lst_pAutoStoredBuildings.Clear();
    }
    #endregion

    #region Storage
    public void RemoveManuallyStoredObject(int iIndex) {
        // RemoveAt shifts later entries down one place. An index held for any later entry is stale
        // afterwards, and an out-of-range index throws.
        m_lst_pManuallyStoredBuildings.RemoveAt(iIndex);

        RequestSave();
    }

    public void AddManuallyStoredObject(BuildingObject pBuildingObject) {
        // Capacity is not checked here; SpaceStillAvailable is the separate test.
        BuildingStorageData pStorageData = pBuildingObject.CreateStorageData();
        m_lst_pManuallyStoredBuildings.Add(pStorageData);

        RequestSave();
    }

    public void AddAutoStoredObject(BuildingStorageData pStorageData) {
        // Groups the entry under its UniqueWorldObjectID and creates that ID's list the first time
        // the ID is seen.
        m_dct_strObjectID_to_lst_pAutoStoredBuildings.TryGetValueOrInsertAndReturnNew(pStorageData.UniqueWorldObjectID).Add(pStorageData);

        RequestSave();
    }

    public void RemoveAutoStoredObject(string strWorldObjectID, int iIndex) {
        // The dictionary indexer throws if no list exists for the ID.
        m_dct_strObjectID_to_lst_pAutoStoredBuildings[strWorldObjectID].RemoveAt(iIndex);

        RequestSave();
    }
    #endregion

    #region Capacity
    public void IncreaseStorage() {
        // Does not check MaximumStorageLimit; CanIncreaseStorage is the guard.
        m_iCurrentMaxCapacity++;

        RequestSave();
    }

    /// <summary>
    /// Example: start 5 and maximum 8 allow three increases, after which this returns false.
    /// </summary>
    public bool CanIncreaseStorage() => m_iCurrentMaxCapacity < m_pConfig.MaximumStorageLimit;

    /// <summary>
    /// Only the manual list counts against capacity; auto-stored entries never do.
    /// </summary>
    public bool SpaceStillAvailable() => m_lst_pManuallyStoredBuildings.Count < m_iCurrentMaxCapacity;
    #endregion

    #region Restore Codes
    /// <summary>
    /// Nothing is written in Lean mode; the data is only serialised for the other restore-code
    /// modes.
    /// </summary>
    public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode) {
        if(iMode == (int)RestoreCodeMode.Lean)
            return;

        // A message of another type gives null here, and the final assignment then throws.
        WorldStateContextData pContext = pMessage as WorldStateContextData;

        BuildingStorageManagerData pData = new BuildingStorageManagerData();
        pData.CurrentMaxCapacity = m_iCurrentMaxCapacity;

        for(int i = 0; i < m_lst_pManuallyStoredBuildings.Count; i++) {
            pData.ManuallyStoredBuildings.Add(m_lst_pManuallyStoredBuildings[i]);
        }

        //This ordering will need to change when we actually need auto-storage
        foreach(var pair in m_dct_strObjectID_to_lst_pAutoStoredBuildings) {
            // Flattening is harmless because reading regroups entries by UniqueWorldObjectID.
            // Entries with the same ID keep their relative order.
            for(int i = 0; i < pair.Value.Count; i++) {
                pData.AutoStoredBuildings.Add(pair.Value[i]);
            }
        }

        pContext.BuildingStorageManagerData = pData.ToByteString();
    }

    public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode) {
        if(iMode == (int)RestoreCodeMode.Lean)
            return;

        WorldStateContextData pContext = pMessage as WorldStateContextData;

        BuildingStorageManagerData pData = new BuildingStorageManagerData();
        // An empty byte string merges to a message with default fields, so capacity would read as
        // 0.
        pData.MergeFrom(pContext.BuildingStorageManagerData);

        m_iCurrentMaxCapacity = pData.CurrentMaxCapacity;

        for(int i = 0; i < pData.ManuallyStoredBuildings.Count; i++) {
            // Appends to whatever is already stored, and no save is requested while reading.
            m_lst_pManuallyStoredBuildings.Add(pData.ManuallyStoredBuildings[i]);
        }

        for(int i = 0; i < pData.AutoStoredBuildings.Count; i++) {
            BuildingStorageData pStorageData = pData.AutoStoredBuildings[i];
            m_dct_strObjectID_to_lst_pAutoStoredBuildings.TryGetValueOrInsertAndReturnNew(pStorageData.UniqueWorldObjectID).Add(pStorageData);
        }
    }
    #endregion

    #region Manual Storage
    public BuildingObject CreateBuildingFromManualStorage(int iIndex) {
        BuildingStorageData pData = m_lst_pManuallyStoredBuildings[iIndex];
        // The entry stays in storage; removal is a separate call.
        return WorldObjectFactory.Get.CreateWorldObject(pData) as BuildingObject;
    }
    #endregion

    #region Auto Storage
    public BuildingObject CreateBuildingFromAutoStorage(string strWorldObjectID, int iIndex) {
        BuildingStorageData pData = GetAutoBuildingStorageData(strWorldObjectID, iIndex);
        return WorldObjectFactory.Get.CreateWorldObject(pData) as BuildingObject;
    }
    #endregion

    #region Recreate Building

    public void RestoreBuilding(BuildingObject pObject, int iSelectedIndex, Vector2i vPosition, bool bFlipped, bool bFromAutoStorage) {
        // Placement, crossing links and the add event come before residents are recreated from the
        // same storage entry.
        WorldObjectManager.Get.AddWorldObjectAtLocation(pObject, vPosition, bFlipped, false, false);
        pObject.ConnectCrossingsToNeighbors(bUpdateNeighbors:true);

        EventHandler.Get.Notify_WorldObjectAdded(pObject);

        BuildingStorageData pData;

        if(bFromAutoStorage) {
            // The key comes from the placed object's spec, so the object must share the stored
            // entry's world object ID.
            pData = GetAutoBuildingStorageData(pObject.BaseSpec.UniqueWorldObjectID, iSelectedIndex);
        } else {
            pData = m_lst_pManuallyStoredBuildings[iSelectedIndex];
        }

        // The storage entry is left in place here.
        RecreatePeople(pObject, pData);
    }
    #endregion

    #region Getters

    public bool HasAutoStoredBuilding(string strWorldObjectID) {
        // Lists are never removed when emptied, so an ID can map to an empty list; the count check
        // covers that case.
        return m_dct_strObjectID_to_lst_pAutoStoredBuildings.TryGetValue(strWorldObjectID, out System.Collections.Generic.List<BuildingStorageData> lst_pData) && lst_pData.Count > 0;
    }

    /// <summary>
    /// The cost formula comes from economy data and receives the current capacity as
    /// CURRENT_CAPACITY.
    /// </summary>
    public ResourceCollection GetIncreaseStorageCost()
        => EconomyManager.Get.GetResourceCollection("BuildingStorage_IncreaseCost", new System.Collections.Generic.Dictionary<string, object>() {
            { "CURRENT_CAPACITY", m_iCurrentMaxCapacity }
        }, bIsCost:true);

    public BuildingStorageData GetBuildingStorageData(int iUniqueInstanceID, string strWorldObjectID) {
        BuildingStorageData pData = null;
        // Manual storage is searched first. The auto list for the ID is searched only when no
        // manual match exists, and null comes back if neither has a match.
        pData = m_lst_pManuallyStoredBuildings.Find(x => x.UniqueInstanceID == iUniqueInstanceID);

        if(pData == null && m_dct_strObjectID_to_lst_pAutoStoredBuildings.TryGetValue(strWorldObjectID, out var lst_pData)) {
            pData = lst_pData.Find(x => x.UniqueInstanceID == iUniqueInstanceID);
        }

        return pData;
    }

    public BuildingStorageData GetBuildingStorageData(string strWorldObjectID, int iIndex, bool bFromAutoStorage) {
        if(bFromAutoStorage) {
            return GetAutoBuildingStorageData(strWorldObjectID, iIndex);
        } else {
            return m_lst_pManuallyStoredBuildings[iIndex];
        }
    }

    private BuildingStorageData GetAutoBuildingStorageData(string strWorldObjectID, int iIndex) {
        // Returns null when the ID has no list, but an index outside that list throws.
        if(m_dct_strObjectID_to_lst_pAutoStoredBuildings.TryGetValue(strWorldObjectID, out System.Collections.Generic.List<BuildingStorageData> lst_pData)) {
            return lst_pData[iIndex];
        }

        return null;
    }
    #endregion

    private void RecreatePeople(BuildingObject pObject, BuildingStorageData pData) {
        // When StoredPeople is null, no residents are created.
        if(pData.StoredPeople != null) {
            // Copies the stored people into a List because CreateResident takes one.
            System.Collections.Generic.List<PeopleStorageData> lst_pPeopleData = new System.Collections.Generic.List<PeopleStorageData>(pData.StoredPeople.Count);

            for(int i = 0; i < pData.StoredPeople.Count; i++) {
                lst_pPeopleData.Add(pData.StoredPeople[i]);
            }

            PersonManager.Get.CreateResident(pObject, lst_pPeopleData);
        }
    }

    private void RequestSave() {
        GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.WorldState);
    }
}
}
