/*
 * Tracks world objects as the base organizer reports them being added, removed or changing state.
 * It caches the monopoly island and the PennysParcels building, lists every house or hotel, and
 * groups the constructed ones into sets keyed by world object ID. While live updating is off,
 * these notifications only update the sets.
 * InitHouseAndHotelInfoToMonopolyIslandAndEnableLiveUpdating then sends each set's size to the
 * island and switches live updating on. After that, each change is forwarded to the island one
 * building at a time. ResetOrganizer clears the sets and switches live updating off again.
 */
using System.Collections.Generic;
using RALREVAN;


namespace Game
{
    // class implementing fast access to some world objects
    public class WorldObjectOrganizer : RALREVAN.WB.WorldObjectOrganizer
    {
		/// <summary>
		/// Holds the most recently constructed organizer; the finalizer clears it only while it
		/// still points at that instance.
		/// </summary>
		static WorldObjectOrganizer s_instance;

        BuildingObject_MonopolyIsland m_pMonopolyIsland;
        BuildingObject_Game m_pPennysParcels;
        /// <summary>
        /// Each set holds the constructed buildings for one ID, and its Count is the figure sent to
        /// the island. Because it is a set, a building added twice, for example on being added and
        /// again on a later state change, makes Add return false, so it is counted and reported
        /// only once.
        /// </summary>
        Dictionary<string, HashSet<BuildingObject_Game>> m_dct_strHouseOrHotelID_to_set_pBuildingObjects
            = new Dictionary<string, HashSet<BuildingObject_Game>>();
        /// <summary>
        /// Holds every house or hotel, constructed or not, since adding to it does not depend on
        /// IsConstructed.
        /// </summary>
        List<RALREVAN.WB.BuildingObject> m_lst_pHousesAndHotels = new List<RALREVAN.WB.BuildingObject>();

        /// <summary>
        /// When true, each successful set Add or Remove is forwarded to the island with a count of
        /// 1.
        /// </summary>
        public bool m_bLiveUpdatingOfMonopolyIsland;

        public WorldObjectOrganizer()
        {
            s_instance = this;
        }

        public static WorldObjectOrganizer Get { get { return s_instance; } }

        ~WorldObjectOrganizer() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

        public BuildingObject_Game PennysParcels { get { return m_pPennysParcels; } }

		public override void Notify_WorldObjectAdded(RALREVAN.WB.WorldObject pWorldObject, bool bDoNotSave, bool bFromRestore = false)
		{
            base.Notify_WorldObjectAdded(pWorldObject, bDoNotSave, bFromRestore);

			// The island code is checked before PennysParcels, so an object carrying both codes is
			// stored only as the island; a failed as-cast stores null.
			if (pWorldObject.BaseSpec.SpecialStructureCodes.Contains("MonopolyIsland"))
			{
				m_pMonopolyIsland = pWorldObject as BuildingObject_MonopolyIsland;
			}
            else if (pWorldObject.BaseSpec.SpecialStructureCodes.Contains("PennysParcels"))
            {
                m_pPennysParcels = pWorldObject as BuildingObject_Game;
            }
            else
            {
                BuildingObject_Game pHouseOrHotel = pWorldObject as BuildingObject_Game;
                if (pHouseOrHotel != null)
                {
                    // Is it a house / hotel?
                    if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel(pWorldObject.BaseSpec.UniqueWorldObjectID))
                    {
                        m_lst_pHousesAndHotels.Add(pHouseOrHotel);

                        // An unfinished building is not counted here;
                        // Notify_WorldObjectChangedState counts it once IsConstructed becomes
                        // true.
                        if (pHouseOrHotel.IsConstructed())
                        {
                            HashSet<BuildingObject_Game> set = m_dct_strHouseOrHotelID_to_set_pBuildingObjects.TryGetValueOrInsertAndReturnNew(pWorldObject.BaseSpec.UniqueWorldObjectID);
                            bool bAddedHouseOrHotel = set.Add(pHouseOrHotel);

                            if (m_bLiveUpdatingOfMonopolyIsland)
                            {
                                if (bAddedHouseOrHotel)
                                {
                                    m_pMonopolyIsland.Notify_HouseOrHotelAdded(pWorldObject.BaseSpec.UniqueWorldObjectID, 1);
                                }
                            }
                        }
                    }                    
                }
            }
        }

		public override void Notify_WorldObjectRemoved(RALREVAN.WB.WorldObject pWorldObject)
		{
		    base.Notify_WorldObjectRemoved(pWorldObject);

            BuildingObject_Game pHouseOrHotel = pWorldObject as BuildingObject_Game;
		    if (pHouseOrHotel != null)
		    {
                // Is it a house / hotel?
                if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel(pWorldObject.BaseSpec.UniqueWorldObjectID))
                {
                    m_lst_pHousesAndHotels.Remove(pHouseOrHotel);

                    // An ID never seen before gets an empty set inserted here. Remove returns
                    // false for a building that was never counted, such as an unfinished one, so
                    // the island hears nothing.
                    HashSet<BuildingObject_Game> set = m_dct_strHouseOrHotelID_to_set_pBuildingObjects.TryGetValueOrInsertAndReturnNew(pWorldObject.BaseSpec.UniqueWorldObjectID);
                    bool bRemovedHouseOrHotel = set.Remove(pHouseOrHotel);

                    if (m_bLiveUpdatingOfMonopolyIsland)
                    {
                        if (bRemovedHouseOrHotel)
                        {
                            m_pMonopolyIsland.Notify_HouseOrHotelRemoved(pWorldObject.BaseSpec.UniqueWorldObjectID, 1);
                        }
                    }
                }
            }
        }

		public override void Notify_WorldObjectChangedState(RALREVAN.WB.WorldObject pWorldObject, RALREVAN.WB.WorldObject.Phase eOldPhase)
		{
		    base.Notify_WorldObjectChangedState(pWorldObject, eOldPhase);

            BuildingObject_Game pHouseOrHotel = pWorldObject as BuildingObject_Game;
            if (pHouseOrHotel != null)
            {
                // Is it a house / hotel and just completed - in which case it becomes constructed?
                if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel(pWorldObject.BaseSpec.UniqueWorldObjectID)
                && pHouseOrHotel.IsConstructed())
                {
                    HashSet<BuildingObject_Game> set = m_dct_strHouseOrHotelID_to_set_pBuildingObjects.TryGetValueOrInsertAndReturnNew(pWorldObject.BaseSpec.UniqueWorldObjectID);
                    bool bAddedHouseOrHotel = set.Add(pHouseOrHotel);

                    if (m_bLiveUpdatingOfMonopolyIsland)
                    {
                        if (bAddedHouseOrHotel)
                        {
                            m_pMonopolyIsland.Notify_HouseOrHotelAdded(pWorldObject.BaseSpec.UniqueWorldObjectID, 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the counts and the flag are reset; the houses/hotels list and the cached island and
        /// PennysParcels references are kept.
        /// </summary>
        public void ResetOrganizer()
        {
            m_dct_strHouseOrHotelID_to_set_pBuildingObjects.Clear();
            m_bLiveUpdatingOfMonopolyIsland = false;
        }

        public void InitHouseAndHotelInfoToMonopolyIslandAndEnableLiveUpdating()
        {
            // With no island registered, this returns and live updating stays off.
            if (m_pMonopolyIsland == null)
            {
                return;
            }

            // The island's tallies are cleared first so that the totals below replace them rather
            // than add to them. For example, an ID with 3 constructed buildings gets one call with
            // 3, and an ID left with an empty set gets a call with 0.
            m_pMonopolyIsland.ResetHousesAndHotels();
            foreach (KeyValuePair<string, HashSet<BuildingObject_Game>> kvp in m_dct_strHouseOrHotelID_to_set_pBuildingObjects)
            {
                m_pMonopolyIsland.Notify_HouseOrHotelAdded(kvp.Key, kvp.Value.Count);
            }

            m_bLiveUpdatingOfMonopolyIsland = true;
        }

        /// <summary>
        /// Returns the organizer's own list, so changes the caller makes to it affect the
        /// organizer.
        /// </summary>
        public List<RALREVAN.WB.BuildingObject> GetHousesAndHotels() { return m_lst_pHousesAndHotels; }
	}
}
