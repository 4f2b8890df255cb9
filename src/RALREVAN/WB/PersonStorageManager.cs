namespace RALREVAN.WB
{
    using Google.Protobuf;
    using System.Collections.Generic;

    /// <summary>
    /// Tracks residents put into storage, as a list of entries per unique ID, and writes them into
    /// the world save.
    /// </summary>
    public class PersonStorageManager : GameComponent
    {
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
            // Each call adds a separate entry, so storing the same ID twice gives a list of two.
            PeopleStorageData item = new PeopleStorageData();
            item.UniqueID = strUniqueID;
            (this.m_dct_strID_to_lst_pStorageData.TryGetValueOrInsertAndReturnNew<string, List<PeopleStorageData>>(item.UniqueID)).Add(item);
            // Every change asks for a world-state save so the stored residents outlive the
            // session.
            this.RequestSave();
        }

        public bool HasAutoStoredPerson(string strUniqueID)
        {
            List<PeopleStorageData> list;
            // A key whose list has been emptied by removals still counts as not stored.
            return (this.m_dct_strID_to_lst_pStorageData.TryGetValue(strUniqueID, out list) && (list.Count > 0));
        }

        /// <summary>
        /// Mode 1 is skipped on both read and write, so that mode neither loads nor saves storage
        /// data.
        /// </summary>
        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode != 1)
            {
                WorldStateContextData data = pMessage as WorldStateContextData;
                PersonStorageManagerData data2 = new PersonStorageManagerData();
                // The storage data is kept as serialized bytes inside the world-state message and
                // parsed here.
                data2.MergeFrom(data.PersonStorageManagerData);
                for (int i = 0; i < data2.AutoStoredPeople.Count; i++)
                {
                    PeopleStorageData item = data2.AutoStoredPeople[i];
                    (this.m_dct_strID_to_lst_pStorageData.TryGetValueOrInsertAndReturnNew<string, List<PeopleStorageData>>(item.UniqueID)).Add(item);
                }
            }
        }

        private void RequestSave()
        {
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.WorldState);
        }

        /// <summary>
        /// Removes the oldest entry for the ID; RemoveAt(0) throws when there is none, so callers
        /// should check HasAutoStoredPerson first.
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
            if (iMode != 1)
            {
                WorldStateContextData data = pMessage as WorldStateContextData;
                PersonStorageManagerData data2 = new PersonStorageManagerData();
                // All lists are flattened into one repeated field; reading groups them back by
                // UniqueID.
                foreach (KeyValuePair<string, List<PeopleStorageData>> pair in this.m_dct_strID_to_lst_pStorageData)
                {
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        data2.AutoStoredPeople.Add(pair.Value[i]);
                    }
                }
                data.PersonStorageManagerData = data2.ToByteString();
            }
        }
    }
}
