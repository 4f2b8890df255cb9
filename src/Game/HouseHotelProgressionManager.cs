/*
 * Tracks house and hotel progression sets: static specs are loaded once by Initialize, and per-set
 * instance lists and summed house levels are rebuilt by FinishRestore and then kept current by the
 * Notify_ methods. Each build, store, level-up or removal of a house or hotel updates the instance
 * list for its progression ID and recomputes that set's level through
 * RefreshSetLevelForProgressionID. House and hotel cards are granted or taken back in the card
 * inventory as houses come and go, gated by the player's level and the set size. The remaining
 * queries turn the specs and set levels into hotel upgrade chains, occupancy and rent.
 */
using RALREVAN;
using RALREVAN.WB;
using System.Collections.Generic;
using UnityEngine;
using LevelManager = RALREVAN.WB.LevelManager;
using Util = RALREVAN.Util;

namespace Game
{
    public class HouseHotelProgressionManager : GameComponent
    {
        private static HouseHotelProgressionManager s_instance;
        public static HouseHotelProgressionManager Get { get { return s_instance; } }
        /// <summary>
        /// The constructor stores the newest instance as the static accessor, and the finalizer
        /// clears it only if it still points to that instance. Whichever instance was created last is the one every caller reaches through
        /// Get.
        /// </summary>
        public HouseHotelProgressionManager() { s_instance = this; }
        ~HouseHotelProgressionManager() { if (s_instance == this) { s_instance = null; } }
        
        //***HOUSE HOTEL PROGRESSION SPEC DATA****
        private Dictionary<string, HouseHotelProgressionSpec> m_dct_strProgressionID_to_pProgressionSpec = new Dictionary<string, HouseHotelProgressionSpec>();
        private Dictionary<string, HouseHotelProgressionSpec> m_dct_strHouseID_to_pProgressionSpec = new Dictionary<string, HouseHotelProgressionSpec>();
        private Dictionary<string, HouseHotelProgressionSpec> m_dct_strHotelID_to_pProgressionSpec = new Dictionary<string, HouseHotelProgressionSpec>();
        private Dictionary<string, Dictionary<int, string>> m_dct_strColorSetID_to_dct_iUpgradeIndex_to_strHotelID = new Dictionary<string, Dictionary<int, string>>();
        private Dictionary<string, List<string>> m_dct_strColorSetID_to_lst_strHouseIDs = new Dictionary<string, List<string>>();

        //***TRACKED DATA****

        //key = progression ID
        private Dictionary<string, List<int>> m_dct_strProgressionID_to_lst_iHouseInstanceIDs = new Dictionary<string, List<int>>();
        private Dictionary<string, List<int>> m_dct_strProgressionID_to_lst_iHotelInstanceIDs = new Dictionary<string, List<int>>();
        /// <summary>
        /// Sum of the levels of every tracked house instance in the progression, written only by
        /// RefreshSetLevelForProgressionID.
        /// </summary>
        private Dictionary<string, int> m_dct_strProgressionID_to_iSetLevel = new Dictionary<string, int>();


        /// <summary>
        /// Rebuilds the tracked lists from the world after a load: for every spec it adds each
        /// constructed house and hotel instance, then recomputes the set level without requesting a
        /// save. It only appends, so ClearTrackedData must empty the lists first or instances are
        /// counted again.
        /// </summary>
        public void FinishRestore()
        {
            foreach (KeyValuePair<string, HouseHotelProgressionSpec> kvp in m_dct_strProgressionID_to_pProgressionSpec)
            {
                string strProgressionID = kvp.Key;
                string strHouseID = GetHouseIDForProgressionID(strProgressionID);
                string strHotelID = GetHotelIDForProgressionID(strProgressionID);

                //initialize our instance list
                m_dct_strProgressionID_to_lst_iHouseInstanceIDs.TryGetValueOrInsertAndReturnNew(strProgressionID);

                //get all the instances of house and hotel that have been restored
                foreach (WorldObject pWorldObject in WorldObjectOrganizer.Get.GetWorldObjectsWithID(strHouseID))
                {
                    // The as-cast skips objects with the house ID that are not
                    // BuildingObject_Game; unconstructed buildings are left out as well.
                    BuildingObject_Game pBuilding = pWorldObject as BuildingObject_Game;
                    if (pBuilding != null && pBuilding.IsConstructed())
                    {
                        m_dct_strProgressionID_to_lst_iHouseInstanceIDs[strProgressionID].Add(pWorldObject.UniqueInstanceID);
                    }                    
                }

                m_dct_strProgressionID_to_lst_iHotelInstanceIDs.TryGetValueOrInsertAndReturnNew(strProgressionID);

                foreach (WorldObject pWorldObject in WorldObjectOrganizer.Get.GetWorldObjectsWithID(strHotelID))
                {
                    BuildingObject_Game pBuilding = pWorldObject as BuildingObject_Game;
                    if (pBuilding != null && pBuilding.IsConstructed())
                    {
                        m_dct_strProgressionID_to_lst_iHotelInstanceIDs[strProgressionID].Add(pWorldObject.UniqueInstanceID);
                    }
                }

                //get the current level of the instances of house/hotel
                RefreshSetLevelForProgressionID(strProgressionID, true);
            }
        }

        /// <summary>
        /// Empties instance lists and set levels but keeps the specs, so FinishRestore can
        /// repopulate against the same spec data.
        /// </summary>
        public void ClearTrackedData()
        {
            //clear tracked data
            m_dct_strProgressionID_to_lst_iHouseInstanceIDs.Clear();
            m_dct_strProgressionID_to_lst_iHotelInstanceIDs.Clear();
            m_dct_strProgressionID_to_iSetLevel.Clear();
        }

        /// <summary>
        /// Reads only the "Default" list of rows; every other key in the argument is ignored.
        /// Dictionary.Add throws on a repeated progression ID, house ID, hotel ID, or a repeated
        /// upgrade index within one color set, so each of these must be unique in the data.
        /// </summary>
        public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_ProgressionData)
        {
            //initialize the specs
            foreach (Dictionary<string, string> dct_strData in dct_lst_ProgressionData["Default"])
            {
                HouseHotelProgressionSpec pSpec = new HouseHotelProgressionSpec(dct_strData);
                m_dct_strProgressionID_to_pProgressionSpec.Add(pSpec.ProgressionID, pSpec);

                m_dct_strHouseID_to_pProgressionSpec.Add(pSpec.HouseID, pSpec);

                m_dct_strHotelID_to_pProgressionSpec.Add(pSpec.HotelID, pSpec);

                //initialize ordered hotel chain
                m_dct_strColorSetID_to_dct_iUpgradeIndex_to_strHotelID.TryGetValueOrInsertAndReturnNew(pSpec.ColorSetID);
                // Upgrade indexes are stored as keys, not positions; the next/previous lookups
                // assume each color set's indexes run 0, 1, 2 ... with no gaps.
                m_dct_strColorSetID_to_dct_iUpgradeIndex_to_strHotelID[pSpec.ColorSetID].Add(pSpec.HotelUpgradeIndex, pSpec.HotelID);

                //initiliaze HouseID in ColorSetID list
                m_dct_strColorSetID_to_lst_strHouseIDs.TryGetValueOrInsertAndReturnNew(pSpec.ColorSetID);
                // Cannot hold duplicates, because a repeated house ID already throws at the house
                // dictionary Add above.
                m_dct_strColorSetID_to_lst_strHouseIDs[pSpec.ColorSetID].Add(pSpec.HouseID);
            }
        }

        /// <summary>
        /// Records a newly built house or hotel and, for houses, may grant cards. Objects that are
        /// neither still reach RequestSave at the end.
        /// </summary>
        public void Notify_WorldObjectBuilt(WorldObject pWorldObject)
        {
            //house
            HouseHotelProgressionSpec pSpec = m_dct_strHouseID_to_pProgressionSpec.TryGetValueOrReturnDefault(pWorldObject.BaseSpec.UniqueWorldObjectID);
            if (pSpec != null)
            {
                // The count read below already includes this house.
                m_dct_strProgressionID_to_lst_iHouseInstanceIDs.TryGetValueOrInsertAndReturnNew(pSpec.ProgressionID).Add(pWorldObject.UniqueInstanceID);
                RefreshSetLevelForProgressionID(pSpec.ProgressionID);

                List<string> lst_strHouseCardIDs = CardSpecManager.Get.GetCardIDsFromObjectID(pSpec.HouseID);
                // Only the first card mapped to the object ID is used; an object with no card
                // would throw here.
                string strHouseCardID = lst_strHouseCardIDs[0];
                CardSpec pHouseCardSpec = CardSpecManager.Get.GetCardSpec(strHouseCardID);

                List<string> lst_strHotelCardIDs = CardSpecManager.Get.GetCardIDsFromObjectID(pSpec.HotelID);
                string strHotelCardID = lst_strHotelCardIDs[0];
                CardSpec pHotelCardSpec = CardSpecManager.Get.GetCardSpec(strHotelCardID);

                int iHousesBuilt = m_dct_strProgressionID_to_lst_iHouseInstanceIDs[pSpec.ProgressionID].Count;
                // Hotel cards held in inventory and already placed are both counted, so a hotel
                // card is only given when the player has none anywhere.
                int iNumHotelCards = CardInventory.Get.GetNumCardsInInventory(pHotelCardSpec) + CardInventory.Get.GetNumCardsPlaced(pHotelCardSpec);

                //Account for houses constructed by the player, vs stored in account (and for the level restrictions of houses)
                int iPlayerLevel = LevelManager.Get.GetLevel("xp", false);
                int iValidHousesByPlayer = 0;
                for (int i = 0; i < pHouseCardSpec.LevelsAwarded.Count; ++i)
                {
                    if (iPlayerLevel >= pHouseCardSpec.LevelsAwarded[i])
                    {
                        iValidHousesByPlayer++;
                    }
                }

                // Example: 4 houses per set and 2 valid sets give a cap of 8; with 5 houses now
                // built, 5 < 8, so one house card is added and flagged new.
                if (iHousesBuilt < pSpec.NumHousesPerSet * iValidHousesByPlayer)
                {
                    CardInventory.Get.AddCards(pHouseCardSpec, 1);
                    CardInventory.Get.SetCardIsNew(pHouseCardSpec, true);
                }

                // Fires only on the build that makes the count exactly equal one set (e.g. the 4th
                // of 4); later houses do not trigger it again.
                if (iHousesBuilt == pSpec.NumHousesPerSet && iNumHotelCards == 0)
                {
                    CardInventory.Get.AddCards(pHotelCardSpec, 1);
                    CardInventory.Get.SetCardIsNew(pHotelCardSpec, true);
                }
            }
            else
            {
                //hotel
                pSpec = m_dct_strHotelID_to_pProgressionSpec.TryGetValueOrReturnDefault(pWorldObject.BaseSpec.UniqueWorldObjectID);
                if (pSpec != null)
                {
                    m_dct_strProgressionID_to_lst_iHotelInstanceIDs.TryGetValueOrInsertAndReturnNew(pSpec.ProgressionID).Add(pWorldObject.UniqueInstanceID);
                    RefreshSetLevelForProgressionID(pSpec.ProgressionID);
                }
            }

            RequestSave();
        }

        /// <summary>
        /// Recomputes the set level when a tracked house or hotel changes level. A hotel's own
        /// level is not part of the sum, but its progression is refreshed anyway. Always requests a
        /// save.
        /// </summary>
        public void Notify_WorldObjectLeveledUp(WorldObject pWorldObject)
        {
            HouseHotelProgressionSpec pSpec = m_dct_strHouseID_to_pProgressionSpec.TryGetValueOrReturnDefault(pWorldObject.BaseSpec.UniqueWorldObjectID);
            if (pSpec != null)
            {
                RefreshSetLevelForProgressionID(pSpec.ProgressionID);
            }
            else
            {
                pSpec = m_dct_strHotelID_to_pProgressionSpec.TryGetValueOrReturnDefault(pWorldObject.BaseSpec.UniqueWorldObjectID);

                if (pSpec != null)
                {
                    RefreshSetLevelForProgressionID(pSpec.ProgressionID);
                }
            }

            RequestSave();
        }

        //user can remove from placed area or remove placed house, need to track both so we can refund
        public void Notify_WorldObjectRemoved(WorldObject pWorldObject)
        {
            //account for how we load card placements before the game starts but it can only be loaded from the homeworld
            if (!GameLogic.Get.IsInHomeWorld())
            {
                return;
            }

            //if it's a house
            HouseHotelProgressionSpec pSpec = m_dct_strHouseID_to_pProgressionSpec.TryGetValueOrReturnDefault(pWorldObject.BaseSpec.UniqueWorldObjectID);
            if (pSpec != null)
            {
                List<int> lst_iHouseInstanceIDs;

                //if we track it
                if ((m_dct_strProgressionID_to_lst_iHouseInstanceIDs.TryGetValue(pSpec.ProgressionID, out lst_iHouseInstanceIDs)))
                {
                    // Count is taken before the removal, so the checks below compare against the
                    // size the set had with this house still in it.
                    int iHousesBuilt = lst_iHouseInstanceIDs.Count;
                    lst_iHouseInstanceIDs.Remove(pWorldObject.UniqueInstanceID);

                    //house is removed and there's no place to place the hotel
                    if (iHousesBuilt == pSpec.NumHousesPerSet)
                    {
                        List<string> lst_strHotelCardIDs = CardSpecManager.Get.GetCardIDsFromObjectID(pSpec.HotelID);
                        string strHotelCardID = lst_strHotelCardIDs[0];
                        CardSpec pCardSpec = CardSpecManager.Get.GetCardSpec(strHotelCardID);

                        if (CardInventory.Get.GetNumCardsPlaced(pCardSpec) == 0)
                        {
                            CardInventory.Get.RemoveCards(pCardSpec, 1);
                        }
                    }

                    List<string> lst_strHouseCardIDs = CardSpecManager.Get.GetCardIDsFromObjectID(pSpec.HouseID);
                    string strHouseCardID = lst_strHouseCardIDs[0];
                    CardSpec pHouseCardSpec = CardSpecManager.Get.GetCardSpec(strHouseCardID);

                    //Account for houses constructed by the player, vs stored in account (and for the level restrictions of houses)
                    int iPlayerLevel = LevelManager.Get.GetLevel("xp", false);
                    int iValidHousesByPlayer = 0;
                    for (int i = 0; i < pHouseCardSpec.LevelsAwarded.Count; ++i)
                    {
                        if (iPlayerLevel >= pHouseCardSpec.LevelsAwarded[i])
                        {
                            iValidHousesByPlayer++;
                        }
                    }

                    //Take the card from the deck if we remove a house
                    if (iHousesBuilt < pSpec.NumHousesPerSet * iValidHousesByPlayer)
                    {
                        CardInventory.Get.RemoveCards(pHouseCardSpec, 1);
                    }

                    RefreshSetLevelForProgressionID(pSpec.ProgressionID);
                }

                // Sits outside the tracked check, so an untracked house still requests a save.
                RequestSave();
            }
            else
            {
                //if it's a hotel
                pSpec = m_dct_strHotelID_to_pProgressionSpec.TryGetValueOrReturnDefault(pWorldObject.BaseSpec.UniqueWorldObjectID);

                if (pSpec != null)
                {
                    // Creates an empty list if the progression has none, so removing an untracked
                    // hotel leaves nothing to remove but still refreshes and saves.
                    m_dct_strProgressionID_to_lst_iHotelInstanceIDs.TryGetValueOrInsertAndReturnNew(pSpec.ProgressionID).Remove(pWorldObject.UniqueInstanceID);

                    RefreshSetLevelForProgressionID(pSpec.ProgressionID);

                    RequestSave();
                }                
            }
        }

        /// <summary>
        /// Handles a house or hotel moved into storage the same way as a build, using the storage
        /// record's IDs: the instance is added to the tracked list and cards are granted under the
        /// same cap and full-set rules. RefreshSetLevelForProgressionID then finds it through
        /// BuildingStorageManager, since it is no longer a world object.
        /// </summary>
        public void Notify_BuildingObjectStored(BuildingStorageData pStorageData)
        {
            //if it's a house
            HouseHotelProgressionSpec pSpec = m_dct_strHouseID_to_pProgressionSpec.TryGetValueOrReturnDefault(pStorageData.UniqueWorldObjectID);
            if (pSpec != null)
            {
                m_dct_strProgressionID_to_lst_iHouseInstanceIDs.TryGetValueOrInsertAndReturnNew(pSpec.ProgressionID).Add(pStorageData.UniqueInstanceID);
                RefreshSetLevelForProgressionID(pSpec.ProgressionID);

                List<string> lst_strHouseCardIDs = CardSpecManager.Get.GetCardIDsFromObjectID(pSpec.HouseID);
                string strHouseCardID = lst_strHouseCardIDs[0];
                CardSpec pHouseCardSpec = CardSpecManager.Get.GetCardSpec(strHouseCardID);

                List<string> lst_strHotelCardIDs = CardSpecManager.Get.GetCardIDsFromObjectID(pSpec.HotelID);
                string strHotelCardID = lst_strHotelCardIDs[0];
                CardSpec pHotelCardSpec = CardSpecManager.Get.GetCardSpec(strHotelCardID);

                int iHousesBuilt = m_dct_strProgressionID_to_lst_iHouseInstanceIDs[pSpec.ProgressionID].Count;
                int iNumHotelCards = CardInventory.Get.GetNumCardsInInventory(pHotelCardSpec) + CardInventory.Get.GetNumCardsPlaced(pHotelCardSpec);

                //Account for houses constructed by the player, vs stored in account (and for the level restrictions of houses)
                int iPlayerLevel = LevelManager.Get.GetLevel("xp", false);
                int iValidHousesByPlayer = 0;
                for (int i = 0; i < pHouseCardSpec.LevelsAwarded.Count; ++i)
                {
                    if (iPlayerLevel >= pHouseCardSpec.LevelsAwarded[i])
                    {
                        iValidHousesByPlayer++;
                    }
                }

                if (iHousesBuilt < pSpec.NumHousesPerSet * iValidHousesByPlayer)
                {
                    CardInventory.Get.AddCards(pHouseCardSpec, 1);
                    CardInventory.Get.SetCardIsNew(pHouseCardSpec, true);
                }

                if (iHousesBuilt == pSpec.NumHousesPerSet && iNumHotelCards == 0)
                {
                    CardInventory.Get.AddCards(pHotelCardSpec, 1);
                    CardInventory.Get.SetCardIsNew(pHotelCardSpec, true);
                }
            }
            else
            {
                //if it's a hotel
                pSpec = m_dct_strHotelID_to_pProgressionSpec.TryGetValueOrReturnDefault(pStorageData.UniqueWorldObjectID);

                if (pSpec != null)
                {
                    m_dct_strProgressionID_to_lst_iHotelInstanceIDs.TryGetValueOrInsertAndReturnNew(pSpec.ProgressionID).Add(pStorageData.UniqueInstanceID);
                    RefreshSetLevelForProgressionID(pSpec.ProgressionID);
                }
            }

            RequestSave();
        }

        /// <summary>
        /// Leaves tracking and cards unchanged when a building leaves storage.
        /// </summary>
        public void Notify_BuildingObjectRemovedFromStorage(BuildingObject pBuildingObject)
        {
            //nothing to do right now
        }

        //ID and Levels
        public bool IsWorldObjectIDAHouse(string strUniqueWorldObjectID)
        {
            // Membership in the spec lookups is what defines a house or hotel here; any other
            // world object ID gets false from both checks.
            return m_dct_strHouseID_to_pProgressionSpec.ContainsKey(strUniqueWorldObjectID);
        }

        public bool IsWorldObjectIDAHotel (string strUniqueWorldObjectID)
        {
            return m_dct_strHotelID_to_pProgressionSpec.ContainsKey(strUniqueWorldObjectID);
        }

        public bool IsWorldObjectIDAHouseOrHotel(string strUniqueWorldObjectID)
        {
            return IsWorldObjectIDAHouse(strUniqueWorldObjectID) || IsWorldObjectIDAHotel(strUniqueWorldObjectID);
        }

        /// <summary>
        /// Returns null for IDs with no spec; the progression/house/hotel getters below follow the
        /// same rule.
        /// </summary>
        public string GetProgressionIDForHouseID(string strHouseID)
        {
            HouseHotelProgressionSpec pSpec = m_dct_strHouseID_to_pProgressionSpec.TryGetValueOrReturnDefault(strHouseID);

            return pSpec != null ? pSpec.ProgressionID : null;
        }

        public string GetProgressionIDForHotelID(string strHotelID)
        {
            HouseHotelProgressionSpec pSpec = m_dct_strHotelID_to_pProgressionSpec.TryGetValueOrReturnDefault(strHotelID);
            
            return pSpec != null ? pSpec.ProgressionID : null;
        }

        public string GetHouseIDForProgressionID(string strProgressionID)
        {
            HouseHotelProgressionSpec pSpec = m_dct_strProgressionID_to_pProgressionSpec.TryGetValueOrReturnDefault(strProgressionID);

            return pSpec != null ? pSpec.HouseID : null;
        }

        public string GetHotelIDForProgressionID(string strProgressionID)
        {
            HouseHotelProgressionSpec spec = m_dct_strProgressionID_to_pProgressionSpec.TryGetValueOrReturnDefault(strProgressionID);

            return spec != null ? spec.HotelID : null;
        }

        /// <summary>
        /// The indexer throws for an ID that is not a known house; a known house whose progression
        /// has no set level recorded yet falls back to the lookup's default.
        /// </summary>
        public int GetCurrentSetLevelForHouse(string strHouseID)
        {
            return m_dct_strProgressionID_to_iSetLevel.TryGetValueOrReturnDefault(m_dct_strHouseID_to_pProgressionSpec[strHouseID].ProgressionID);
        }

        public int GetCurrentSetLevelForHotel(string strHotelID)
        {
            return m_dct_strProgressionID_to_iSetLevel.TryGetValueOrReturnDefault(m_dct_strHotelID_to_pProgressionSpec[strHotelID].ProgressionID);
        }
        
        /// <summary>
        /// Unlike the null-returning getters above, this and GetColorSetIDForHotel throw for an
        /// unknown hotel ID.
        /// </summary>
        public int GetUpgradeIndexForHotel(string strHotelID)
        {
            return m_dct_strHotelID_to_pProgressionSpec[strHotelID].HotelUpgradeIndex;
        }

        public string GetColorSetIDForHotel(string strHotelID)
        {
            return m_dct_strHotelID_to_pProgressionSpec[strHotelID].ColorSetID;
        }

        /// <summary>
        /// Finds the hotel one step below in the same color set, going through the static instance.
        /// A base hotel (index 0) has no key -1, so the lookup throws; callers should pass an
        /// upgrade.
        /// </summary>
        public string GetPreRequisiteHotelID(string strHotelUpgradeID)
        {
            int iUpgradeIndex = Get.GetUpgradeIndexForHotel(strHotelUpgradeID);
            string strCardColorID = Get.GetColorSetIDForHotel(strHotelUpgradeID);

            return Get.GetHotelIDOfPreviousUpgrade(strCardColorID, iUpgradeIndex);
        }

        public string GetHotelIDOfPreviousUpgrade(string strColorSetID, int iCurrentUpgradeIndex)
        {
            return m_dct_strColorSetID_to_dct_iUpgradeIndex_to_strHotelID[strColorSetID][iCurrentUpgradeIndex - 1];
        }

        /// <summary>
        /// Returns null at the last index, assuming the indexes are contiguous from 0. Example:
        /// three hotels at 0, 1, 2; index 1 gives the hotel at 2 and index 2 gives null.
        /// </summary>
        public string GetHotelIDOfNextUpgrade(string strColorSetID, int iCurrentUpgradeIndex)
        {
            if (iCurrentUpgradeIndex == m_dct_strColorSetID_to_dct_iUpgradeIndex_to_strHotelID[strColorSetID].Count - 1)
            {
                return null;
            }

            return m_dct_strColorSetID_to_dct_iUpgradeIndex_to_strHotelID[strColorSetID][iCurrentUpgradeIndex + 1];
        }


        //Inventory
        public bool ShouldShowProgressionDisplay(string strObjectID)
        {
            if (!GameLogic.Get.IsInHomeWorld())
            {
                return false;
            }

            if (IsWorldObjectIDAHotel(strObjectID))
            {
                return true;
            }
            else if (IsWorldObjectIDAHouse(strObjectID))
            {
                string strProgressionID = GetProgressionIDForHouseID(strObjectID);

                //setup to make a set here we are recreating the logic of first iteration
                //which shows house displays for all house instances that aren't currently
                //used in a hotel or a part of the ready to build hotel
                bool bHotelHasBeenBuilt = false;
                if (m_dct_strProgressionID_to_lst_iHotelInstanceIDs.ContainsKey(strProgressionID))
                {
                    bHotelHasBeenBuilt = m_dct_strProgressionID_to_lst_iHotelInstanceIDs[strProgressionID].Count > 0;
                }

                // Indexes the house list directly, so the progression must already have an entry
                // from FinishRestore or a build or store notification. Example: 4 per set shows
                // the display at 0 through 4 houses and hides it at 5.
                return m_dct_strProgressionID_to_lst_iHouseInstanceIDs[strProgressionID].Count <= GetNumHousesPerSet(strProgressionID) && !bHotelHasBeenBuilt;
            }

            return false;
        }

        //This is different from recipe because multiple recipes could have the same hotel card
        public bool HasHotelBeenPlaced(string strHotelID)
        {
            //check the current hotel
            foreach (BuildingObject pBuilding in WorldObjectOrganizer.Get.GetWorldObjectsWithID(strHotelID))
            {
                // The foreach casts every object with this ID to BuildingObject, so all of them
                // must be buildings.
                if (pBuilding.IsConstructed())
                {
                    return true;
                }
            }

            //check the upgrades as well
            string strColorSetID = GetColorSetIDForHotel(strHotelID);
            int iUpgradeIndex = GetUpgradeIndexForHotel(strHotelID);

            string strHotelUpgradeID = GetHotelIDOfNextUpgrade(strColorSetID, iUpgradeIndex);
            // Walks upward until GetHotelIDOfNextUpgrade returns null at the top of the chain. For
            // upgrades, any existing object counts, constructed or not.
            while (!string.IsNullOrEmpty(strHotelUpgradeID))
            {
                if (WorldObjectOrganizer.Get.GetWorldObjectsWithID(strHotelUpgradeID).Count > 0)
                {
                    return true;
                }

                iUpgradeIndex++;
                strHotelUpgradeID = GetHotelIDOfNextUpgrade(strColorSetID, iUpgradeIndex);
            }

            return false;
        }

        /// <summary>
        /// The base hotel is the one at upgrade index 0; a color set without one throws.
        /// </summary>
        public string GetBaseHotelIDForColorSet(string strColorSetID)
        {
            return m_dct_strColorSetID_to_dct_iUpgradeIndex_to_strHotelID[strColorSetID][0];
        }

        /// <summary>
        /// True only for hotels with a nonzero upgrade index; base hotels and non-hotel IDs give
        /// false.
        /// </summary>
        public bool IsHotelUpgradeID(string strObjectID)
        {
            if (Get.IsWorldObjectIDAHotel(strObjectID))
            {
                int iUpgradeIndex = Get.GetUpgradeIndexForHotel(strObjectID);
                if (iUpgradeIndex != 0)
                {
                    return true;
                }
            }

            return false;
        }

        //New Game Logic
        public int GetNumHousesPerSet (string strProgressionID)
        {
            return m_dct_strProgressionID_to_pProgressionSpec[strProgressionID].NumHousesPerSet;
        }

        /// <summary>
        /// Draws a fresh random base occupancy from the spec's min/max range each call, so repeated
        /// calls can differ.
        /// </summary>
        public int GetNewBaseOccupancyForHotel(string strHotelID)
        {
            HouseHotelProgressionSpec pSpec = m_dct_strHotelID_to_pProgressionSpec[strHotelID];
            int iBaseOccupancy = Util.Math.GetRandomValueInRange(pSpec.MinBaseGuestOccupancy, pSpec.MaxBaseGuestOccupancy);

            return iBaseOccupancy;
        }

        /// <summary>
        /// Scales a guest count by 1 plus, for every house progression in the hotel's color set,
        /// its multiplier times its set level. Example: 10 guests and two houses with multiplier
        /// 0.1 at set levels 3 and 2 give 1.5, so 15. The int cast truncates, so 1.45 on 10 guests
        /// gives 14.
        /// </summary>
        public int GetTotalOccupancy(string strHotelID, int iCurrentGuestCount)
        {
            string strColorSetID = GetColorSetIDForHotel(strHotelID);

            //base multiplier
            float fTotalOccupancyMultiplier = 1.0f;

            //add houses multipliers
            foreach (string strHouseID in m_dct_strColorSetID_to_lst_strHouseIDs[strColorSetID])
            {
                string strProgressionID = GetProgressionIDForHouseID(strHouseID);
                int iHouseSetLevel = m_dct_strProgressionID_to_iSetLevel.TryGetValueOrReturnDefault(strProgressionID);

                float fMultiplier = m_dct_strProgressionID_to_pProgressionSpec[strProgressionID].OccupancyMultiplierPerSetLevel;

                fTotalOccupancyMultiplier += fMultiplier * iHouseSetLevel;
            }

            return (int)(iCurrentGuestCount * fTotalOccupancyMultiplier);
        }

        /// <summary>
        /// Returns the spec's rent table itself, not a copy, or null for an ID with no spec.
        /// </summary>
        public Dictionary<string, float> GetBaseHotelRent(string strHotelID)
        {
            string strProgressionID = GetProgressionIDForHotelID(strHotelID);
            HouseHotelProgressionSpec pSpec = m_dct_strProgressionID_to_pProgressionSpec.TryGetValueOrReturnDefault(strProgressionID);

            return pSpec != null ? pSpec.BaseHotelRent : null;
        }

        /// <summary>
        /// Multiplies each resource's base rate by the occupancy and truncates to long. Example:
        /// 2.5 per guest with 15 guests gives 37.5, stored as 37. The hotel must have a spec,
        /// otherwise there is no base rent table to iterate.
        /// </summary>
        public ResourceCollection GetTotalHotelRent(string strHotelID, int iTotalGuestOccupancy)
        {
            Dictionary<string, float> pBaseHotelRent = GetBaseHotelRent(strHotelID);

            Dictionary<string, long> dct_strResource_to_lRent = new Dictionary<string, long>();
            foreach (KeyValuePair<string, float> kvp in pBaseHotelRent)
            {
                float fRent = kvp.Value * iTotalGuestOccupancy;
                dct_strResource_to_lRent.Add(kvp.Key, (long)fRent);
            }

            return new ResourceCollection(dct_strResource_to_lRent, false);
        }

        /// <summary>
        /// Ready only when the tracked house count equals NumHousesPerSet exactly; an untracked
        /// progression gives false. The lookup is on the given hotel's own progression.
        /// </summary>
        public bool IsHotelOrUpgradeReadyToBeBuilt(string strHotelID)
        {
            HouseHotelProgressionSpec pSpec = m_dct_strHotelID_to_pProgressionSpec.TryGetValueOrReturnDefault(strHotelID);

            //First check that the number of houses is reached
            List<string> lst_strHotelCardIDs = CardSpecManager.Get.GetCardIDsFromObjectID(pSpec.HotelID);

            if (!m_dct_strProgressionID_to_lst_iHouseInstanceIDs.ContainsKey(pSpec.ProgressionID))
            {
                return false;
            }
            int iHousesBuilt = m_dct_strProgressionID_to_lst_iHouseInstanceIDs[pSpec.ProgressionID].Count;

            return iHousesBuilt == pSpec.NumHousesPerSet;
        }

        /// <summary>
        /// Treats a hotel card as used once none is left available to place.
        /// </summary>
        public bool HasHotelOrUpgradeBeenUsed(string strHotelCardID)
        {
            CardSpec pCardSpec = CardSpecManager.Get.GetCardSpec(strHotelCardID);

            return CardInventory.Get.GetNumCardsAvailableToPlace(pCardSpec) == 0;
        }

        /// <summary>
        /// Collects the first card ID of every hotel in the color set, base and upgrades, in the
        /// enumeration order of the index dictionary.
        /// </summary>
        public List<string> GetAllHotelUpgradeCardIDs(string strColorID)
        {
            List<string> lst_strHotelUpgradeCardIDs = new List<string>();

            foreach (KeyValuePair<int, string> kvp in m_dct_strColorSetID_to_dct_iUpgradeIndex_to_strHotelID[strColorID])
            {
                HouseHotelProgressionSpec pSpec = m_dct_strHotelID_to_pProgressionSpec.TryGetValueOrReturnDefault(kvp.Value);

                List<string> lst_strCardIDs = CardSpecManager.Get.GetCardIDsFromObjectID(pSpec.HotelID);
                string strCardID = lst_strCardIDs[0];
                lst_strHotelUpgradeCardIDs.Add(strCardID);
            }

            return lst_strHotelUpgradeCardIDs;
        }

        //helpers
        private void RefreshSetLevelForProgressionID(string strProgressionID, bool bFromRestore = false)
        {
            int iSetLevel = 0;
            string strHouseID = GetHouseIDForProgressionID(strProgressionID);

            // Indexes the list directly, so callers must ensure the progression has an entry;
            // every caller in this class creates it first.
            foreach(int iHouseInstanceID in m_dct_strProgressionID_to_lst_iHouseInstanceIDs[strProgressionID])
            {
                BuildingObject_Game pHouse = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(iHouseInstanceID) as BuildingObject_Game;
                if (pHouse == null)
                {
                    //for stored buildings, check in storage data
                    BuildingStorageData pStorageData = BuildingStorageManager.Get.GetBuildingStorageData(iHouseInstanceID, strHouseID);
                    iSetLevel += pStorageData.Level;
                }
                else
                {
                    iSetLevel += pHouse.Level;
                }
            }
            
            m_dct_strProgressionID_to_iSetLevel[strProgressionID] = iSetLevel;

            //Don't request save when being restored, will call restore on all games when restoring
            if (!bFromRestore)
            {
                RequestSave();
            }
        }

        /// <summary>
        /// Every save request from this class uses the Game save context.
        /// </summary>
        private void RequestSave()
        {
            GameSaver.Get.RequestSave((int)SaveGameContext.Game);
        }

    }
}
