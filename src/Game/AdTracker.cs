/*
 * Counts how many times each ad type has been viewed and stores those counts in the game-context
 * restore message. IncrementAdType adds one to a type's count and then asks GameSaver for a
 * Game-context save. WriteToRestoreCode packs the dictionary into two parallel lists in an
 * AdTracker_GameData message and stores it as bytes on GameContextData. ReadFromRestoreCode
 * rebuilds the dictionary from those lists. Both skip Lean mode. Each constructor call repoints
 * the static Get at the newest instance.
 */
using RALREVAN;
using System.Collections.Generic;
using Google.Protobuf;

namespace Game
{
    public class AdTracker : GameComponent
    {
        public enum SupportedAdTrackingTypes
        {
            Video,
            Banner,
        }

        /// <summary>
        /// Points at the most recently constructed instance.
        /// </summary>
        private static AdTracker s_instance;

        /// <summary>
        /// Holds the view count for each ad type. A type that has never been incremented or loaded
        /// has no entry here.
        /// </summary>
        private Dictionary<SupportedAdTrackingTypes, int> m_dct_eAdType_to_iNumTimesViewed = new Dictionary<SupportedAdTrackingTypes, int>();

        public static AdTracker Get
        {
            get { return s_instance; }
        }

        public AdTracker()
        {
            s_instance = this;
        }

        /// <summary>
        /// The finalizer clears the static only when it still refers to this instance.
        /// </summary>
        ~AdTracker()
        {
            if (object.ReferenceEquals(s_instance, this))
                s_instance = null;
        }

        /// <summary>
        /// Each key and its value go into the same index of the two lists. For example, Video
        /// viewed 3 times adds 0 to KeyAdType and 3 to ValueAdAmount. Entries follow dictionary
        /// enumeration order.
        /// </summary>
        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            // Lean mode neither writes nor reads ad counts.
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            // A fresh message is built on every write, so the stored bytes hold exactly the
            // current dictionary.
            AdTracker_GameData pAdTracker_GameData = new AdTracker_GameData();

            foreach (var mKVP in m_dct_eAdType_to_iNumTimesViewed)
            {
                pAdTracker_GameData.KeyAdType.Add((int)mKVP.Key);
                pAdTracker_GameData.ValueAdAmount.Add(mKVP.Value);
            }

            ((GameContextData)pMessage).AdTrackerData = pAdTracker_GameData.ToByteString();
        }

        /// <summary>
        /// This reverses WriteToRestoreCode by pairing KeyAdType[i] with ValueAdAmount[i].
        /// </summary>
        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            var pGameContextData = (GameContextData)pMessage;

            var pAdTracker_GameData = new AdTracker_GameData();
            pAdTracker_GameData.MergeFrom(pGameContextData.AdTrackerData);

            // Clearing first makes the restored data replace the in-memory counts instead of
            // merging with them. Add throws if the stored key list repeats a type.
            m_dct_eAdType_to_iNumTimesViewed.Clear();
            for (int i = 0; i < pAdTracker_GameData.KeyAdType.Count; ++i)
            {
                m_dct_eAdType_to_iNumTimesViewed.Add(
                        (SupportedAdTrackingTypes) pAdTracker_GameData.KeyAdType[i],
                        pAdTracker_GameData.ValueAdAmount[i]);
            }
        }

        public int GetNumTimesViewed(SupportedAdTrackingTypes eType)
        {
            return m_dct_eAdType_to_iNumTimesViewed.TryGetValueOrInsertAndReturnNew(eType);
        }

        public void IncrementAdType(SupportedAdTrackingTypes eType)
        {
            int iCurCount;
            // On the first view of a type, the else branch stores 1. Later views read the count,
            // add one and write it back.
            if(m_dct_eAdType_to_iNumTimesViewed.TryGetValue(eType, out iCurCount))
            {
                ++iCurCount;
                m_dct_eAdType_to_iNumTimesViewed[eType] = iCurCount;
            }
            else
            {
                m_dct_eAdType_to_iNumTimesViewed.Add(eType, 1);
            }

            // The save request happens on every increment so the new count gets persisted.
            GameSaver.Get.RequestSave((int)SaveGameContext.Game);
        }
    }
}
