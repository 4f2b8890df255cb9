/*
 * Keeps lists of stored-person records keyed by unique ID and round-trips them through the
 * world-state save message. AddStoredPerson and RemovedStoredPerson each change the map and then
 * ask the game saver to save the world-state context. ReadFromRestoreCode parses the saved bytes
 * and appends every record to the map. WriteToRestoreCode flattens all lists into one repeated
 * field and stores it as bytes.
 */
namespace RALREVAN.WB
{
    using Google.Protobuf;
    using System.Collections.Generic;

    public class PersonStorageManager : GameComponent
    {
        /// <summary>
        /// One ID can hold several records, and the list length is the number stored for that ID.
        /// </summary>
        public Dictionary<string, List<PeopleStorageData>> m_dct_strID_to_lst_pStorageData = new Dictionary<string, List<PeopleStorageData>>();
        private static PersonStorageManager s_instance;

        public PersonStorageManager()
        {
            s_instance = this;
        }

        ~PersonStorageManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public void AddStoredPerson(string strUniqueID)
        {
            PeopleStorageData pStoredPerson = new PeopleStorageData();
            pStoredPerson.UniqueID = strUniqueID;
            (this.m_dct_strID_to_lst_pStorageData.TryGetValueOrInsertAndReturnNew<string, List<PeopleStorageData>>(pStoredPerson.UniqueID)).Add(pStoredPerson);
            // Each add or remove requests a world-state save at once, so the map is written out
            // through WriteToRestoreCode.
            this.RequestSave();
        }

        public bool HasAutoStoredPerson(string strUniqueID)
        {
            List<PeopleStorageData> lst_pStorageData;
            // True only when the ID has a list with at least one record, so an ID whose list has
            // been emptied by removals reads as not stored.
            return (this.m_dct_strID_to_lst_pStorageData.TryGetValue(strUniqueID, out lst_pStorageData) && (lst_pStorageData.Count > 0));
        }

        /// <summary>
        /// Lean mode is skipped on both read and write, so that mode neither loads nor saves storage
        /// data.
        /// </summary>
        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode != (int)RestoreCodeMode.Lean)
            {
                WorldStateContextData pWorldStateData = pMessage as WorldStateContextData;
                PersonStorageManagerData pStorageData = new PersonStorageManagerData();
                // The nested data arrives as serialized bytes and is parsed into a fresh message
                // before its records are used.
                pStorageData.MergeFrom(pWorldStateData.PersonStorageManagerData);
                // Records are appended to whatever the map already holds, without clearing it, so
                // reading the same data twice stores each record twice.
                for (int i = 0; i < pStorageData.AutoStoredPeople.Count; i++)
                {
                    PeopleStorageData pStoredPerson = pStorageData.AutoStoredPeople[i];
                    (this.m_dct_strID_to_lst_pStorageData.TryGetValueOrInsertAndReturnNew<string, List<PeopleStorageData>>(pStoredPerson.UniqueID)).Add(pStoredPerson);
                }
            }
        }

        private void RequestSave()
        {
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.WorldState);
        }

        /// <summary>
        /// Removes the oldest record for the ID, which is index 0. For an ID with no list, an empty
        /// list is inserted first and RemoveAt(0) then throws ArgumentOutOfRangeException.
        /// </summary>
        public void RemovedStoredPerson(string strUniqueID)
        {
            (this.m_dct_strID_to_lst_pStorageData.TryGetValueOrInsertAndReturnNew<string, List<PeopleStorageData>>(strUniqueID)).RemoveAt(0);
            this.RequestSave();
        }

        public static PersonStorageManager Get
        {
            get
            {
                return s_instance;
            }
        }

        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode != (int)RestoreCodeMode.Lean)
            {
                WorldStateContextData pWorldStateData = pMessage as WorldStateContextData;
                PersonStorageManagerData pStorageData = new PersonStorageManagerData();
                // Records are written grouped by ID in dictionary enumeration order, and each ID's
                // own list keeps its order.
                foreach (KeyValuePair<string, List<PeopleStorageData>> pair in this.m_dct_strID_to_lst_pStorageData)
                {
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        pStorageData.AutoStoredPeople.Add(pair.Value[i]);
                    }
                }
                // Only the serialized bytes are stored, and ReadFromRestoreCode parses them back
                // with MergeFrom.
                pWorldStateData.PersonStorageManagerData = pStorageData.ToByteString();
            }
        }
    }
}
