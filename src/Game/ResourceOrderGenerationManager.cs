using System.Collections.Generic;

using RALREVAN;
using RALREVAN.WB;
using Google.Protobuf;

namespace Game
{

public class ResourceOrderGenerationManager : global::RALREVAN.WB.ResourceOrderGenerationManager
{
    /// <summary>
    /// This is set by the constructor, so the last instance constructed is the one Get returns.
    /// </summary>
    private static ResourceOrderGenerationManager s_instance = null;
    public static ResourceOrderGenerationManager Get
    {
        get
        {
            return s_instance;
        }
    }

    private int                     m_iMaxHouseTypeRating;
    private Dictionary<string, int> m_dct_strHouseID_to_iMaxHouseLevel = new Dictionary<string, int>();
    private Dictionary<string, int> m_dct_strHouseID_to_iRating = new Dictionary<string, int>();

    public ResourceOrderGenerationManager()
    {
        s_instance = this;
    }

    ~ResourceOrderGenerationManager()
    {
        if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    // **************************************************************** Initialization/Shutdown

    public void Initialize()
    {
        // dct_strHouseID_to_iRating will store a fabricated rating that will, in a way, represent
        // the position this house id was unlocked in the list of all possible house ids. Higher
        // positioned house ids will have higher ratings.

        // In order to assign each houseID a rating, we need a sense of position for each rentable
        // before exctracting information from them. The sorted dictionary will store lists of
        // rentable house ids at every structure unlocking level, as it is obtained from the rental
        // card specs.
        // The reason we are assuming, for this context, that there could be more than one rentable
        // house id at a particular level is because there could theoretically be more than one
        // rentable house id at any level, especially for creating abstract rankings (what this is).

        SortedDictionary<int, List<string>> sorted_dct_iLevel_to_lst_strHouseID = new SortedDictionary<int, List<string> >();
        foreach (CardSpec pCardSpec in CardSpecManager.Get.RentStructureCardSpecs)
        {
            string  strID = pCardSpec.ObjectIDs[0];
            if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(strID))
            {
                // Only the first object ID and the first awarded level of each rent card are used
                // to place the house.
                sorted_dct_iLevel_to_lst_strHouseID.TryGetValueOrInsertAndReturnNew(pCardSpec.LevelsAwarded[0]).Add(strID);
            }
        }

        // We've got the general idea of the progression of house valuation, we can
        // finally create the ratings.
        int iRating = 1;
        foreach (var kvp in sorted_dct_iLevel_to_lst_strHouseID)
        {
            foreach (string strHouse in kvp.Value)
            {
                // Ratings follow ascending unlock level, so unlocks at levels 3, 3 and 7 get 1, 2
                // and 3, and houses sharing a level are ranked in card-spec order. Shutdown leaves
                // this table in place, and Add throws on an ID already present, so each house ID
                // may appear once and Initialize runs once per instance.
                m_dct_strHouseID_to_iRating.Add(strHouse, iRating);
                iRating++;
            }
        }
    }

    #region Save and Restore via GameSaver
    public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
    {
        // In mode 1 nothing is written or read, and the in-memory state stays as it is.
        if ( iMode == (int)RestoreCodeMode.Lean ) // Cap_Share
        {
            return;
        }

        GameContextData           pGameContextData = pMessage as GameContextData;
        ResourceOrderGenerationManager_GameData pGameData = new ResourceOrderGenerationManager_GameData();

        foreach (var kvp in m_dct_strHouseID_to_iMaxHouseLevel)
        {
            // Keys and values are written as two parallel lists, so a level is matched to its
            // house only by sharing the same index.
            pGameData.KeysHouseIDToMaxLevel.Add(kvp.Key);
            pGameData.ValuesHouseIDToMaxLevel.Add(kvp.Value);
        }

        pGameData.MaxHouseTypeRating = m_iMaxHouseTypeRating;

        pGameContextData.ResourceOrderGenerationManagerData = pGameData.ToByteString();
    }

    public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
    {
        if ( iMode == (int)RestoreCodeMode.Lean ) // Cap_Share
        {
            return;
        }

        GameContextData           pGameContextData = pMessage as GameContextData;
        ResourceOrderGenerationManager_GameData pGameData = new ResourceOrderGenerationManager_GameData();

        pGameData.MergeFrom(pGameContextData.ResourceOrderGenerationManagerData);

        int   iSize = pGameData.KeysHouseIDToMaxLevel.Count;
        for (int i = 0; i < iSize; ++i)
        {
            // Taking the larger of the held and saved values means a restore never lowers
            // anything, so houses restored before or after this call give the same result.
            int   iLevel = System.Math.Max(m_dct_strHouseID_to_iMaxHouseLevel.TryGetValueOrReturnDefault(pGameData.KeysHouseIDToMaxLevel[i]), pGameData.ValuesHouseIDToMaxLevel[i]);
            m_dct_strHouseID_to_iMaxHouseLevel[pGameData.KeysHouseIDToMaxLevel[i]] = iLevel;
        }

        // Like the per-house levels, the best rating only ever rises here.
        m_iMaxHouseTypeRating = System.Math.Max(m_iMaxHouseTypeRating, pGameData.MaxHouseTypeRating);
    }
    #endregion

    public void Shutdown()
    {
        m_dct_strHouseID_to_iMaxHouseLevel.Clear();
        // Ratings come from card specs rather than from play, so they are kept here. Only progress
        // is reset.
        m_iMaxHouseTypeRating = 0;
    }

    // **************************************************************** Notifications


    /// <summary>
    /// We are updating the max house level and house type rating as soon as we receive the message
    /// that a house is done being constructed, ready to produce things. Because, we have already
    /// calculated the position of each house type, we can compare them during construction.
    /// Would be a slight oversight to have player have to wait until they actually use a card,
    /// or cash out a house that was just constructed to have this variables updated.
    /// </summary>
    public void Notify_HouseConstructed(BuildingObject pHouse)
    {
        Handle_HouseConstructed_Or_ConstructedHouseRestored(pHouse, false);
    }

    public void Notify_ConstructedHouseRestored(BuildingObject pHouse)
    {
        Handle_HouseConstructed_Or_ConstructedHouseRestored(pHouse, true);
    }

    protected override int GetRating_BuildingID(string strBuildingID)
    {
        return m_dct_strHouseID_to_iRating.TryGetValueOrReturnDefault(strBuildingID);
    }

    protected override int GetMaxRating_BuildingID()
    {
        return m_iMaxHouseTypeRating;
    }

    protected override int GetRating_BuildingLevel(string strBuildingID, int iBuildingLevel)
    {
        // A building's level is used directly as its level rating.
        return iBuildingLevel;
    }

    protected override int GetMaxRating_BuildingLevel(string strBuildingID)
    {
        return m_dct_strHouseID_to_iMaxHouseLevel.TryGetValueOrReturnDefault(strBuildingID);
    }

    /// <summary>
    /// Handles updating max house level and max house type rating. This should be called when a house is constructed or 
    /// house was constructed previously and being restored from restore code. On restoring, it is worth noting that houses
    /// are always restored in the correct order they reached said level in the player's account, so the very top 
    /// max level is what is being preliminarily saved and pulled in here.
    /// </summary>
    private void Handle_HouseConstructed_Or_ConstructedHouseRestored(BuildingObject pHouse, bool bRestoring)
    {
        // A single flag means the caches are cleared at most once, even when both the rating and
        // the level go up.
        bool   bClearETPTCache = false;

        // This number will get compared against the m_iMaxHouseTypeRating. There is no specific order in which the houses
        // are built, and there is no way to remove or replace them which both means: we can never truly know the FINAL max
        // house type rating (which is what we'd need to change houses as soon as one is finished constructing, so this
        // is merely an approximation that ideally will match the results at all times. It may innacurate in the sense that
        // someone could have had a higher house level or house type rating at some point and then that was removed, end up
        // with some inaccurate info, but never a house that never existed.
        int   iRating = m_dct_strHouseID_to_iRating.TryGetValueOrReturnDefault(pHouse.Spec.UniqueWorldObjectID);
        // The comparison is strict, so an equal rating neither saves nor clears caches.
        if (iRating > m_iMaxHouseTypeRating)
        {
            m_iMaxHouseTypeRating = iRating;
            RequestSave();

            bClearETPTCache = true;
        }

        if (pHouse.Level > m_dct_strHouseID_to_iMaxHouseLevel.TryGetValueOrReturnDefault(pHouse.Spec.UniqueWorldObjectID))
        {
            m_dct_strHouseID_to_iMaxHouseLevel[pHouse.Spec.UniqueWorldObjectID] = pHouse.Level;
            RequestSave();

            bClearETPTCache = true;
        }

        // Can only clear ETPT Cache if this is being built as opposed to restored from restore code, because the rest of the
        // market may not all be prepared yet.
        if (bClearETPTCache && !bRestoring)
        {
            ClearAllHouseETPTCaches();
        }
    }

    public void Notify_HouseLeveledUp(BuildingObject pHouse)
    {
        if(pHouse.Level > m_dct_strHouseID_to_iMaxHouseLevel.TryGetValueOrReturnDefault(pHouse.Spec.UniqueWorldObjectID))
        {
            m_dct_strHouseID_to_iMaxHouseLevel[pHouse.Spec.UniqueWorldObjectID] = pHouse.Level;
            RequestSave();

            // Level-ups have no restore path, so a new maximum always clears the caches straight
            // away.
            ClearAllHouseETPTCaches();
        }
    }

    private void ClearAllHouseETPTCaches()
    {
        // If the max house level was changed, we need to clear the house ETPT cache in order
        // for all caches to be updated appropriately.
        List<BuildingObject> lst_pAllHouses = WorldObjectOrganizer.Get.GetHousesAndHotels();
        foreach (BuildingObject pHouse in lst_pAllHouses)
        {
            // The organizer also returns hotels. Only houses are cleared, because only houses are
            // given ratings.
            if(HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(pHouse.BaseSpec.UniqueWorldObjectID))
            {
                pHouse.ClearETPTCache();
            }
        }
    }

    private void RequestSave()
    {
        GameSaver.Get.RequestSave((int)SaveGameContext.Game);
    }
}

}
