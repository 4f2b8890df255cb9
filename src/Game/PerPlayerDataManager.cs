/*
 * Holds three context strings for one player, each chosen at random from a tuning list and carried
 * through the restore code so the player keeps the same choices. Initialize draws the three picks
 * from the PerPlayerTuning lists in JSONData. WriteToRestoreCode packs them into a
 * PerPlayerManagerData message stored as bytes on GameContextData, and ReadFromRestoreCode unpacks
 * that message and overwrites only the fields it carries. Both restore methods do nothing in Lean
 * mode, and reading is also skipped outside the home world, so in those cases the current picks
 * stay.
 */
using Google.Protobuf;
using RALREVAN;
using RALREVAN.Util;

namespace Game
{
    public class PerPlayerDataManager : GameComponent
    {
        /// <summary>
        /// Set by each constructor, so Get returns the most recently created manager.
        /// </summary>
        private static PerPlayerDataManager s_instance;

        private string m_str_DepotUpgradeItemWeightContext;
        private string m_str_WarehouseUpgradeItemWeightContext;
        private string m_str_LandExpansionItemWeightContext;

        public PerPlayerDataManager()
        {
            s_instance = this;
        }

        /// <summary>
        /// The finalizer clears the static instance only while it still refers to this object, so a
        /// newer manager stays reachable through Get.
        /// </summary>
        ~PerPlayerDataManager()
        {
            if (ReferenceEquals(s_instance, this))
                s_instance = null;
        }

        public static PerPlayerDataManager Get
        {
            get { return s_instance; }
        }

        public string DepotUpgradeItemWeightContext
        {
            get { return m_str_DepotUpgradeItemWeightContext; }
        }

        public string WarehouseUpgradeItemWeightContext
        {
            get { return m_str_WarehouseUpgradeItemWeightContext; }
        }

        public string LandExpansionItemWeightContext
        {
            get { return m_str_LandExpansionItemWeightContext; }
        }

        public void Initialize()
        {
            // Each context gets its own independent draw from its own tuning list.
            m_str_DepotUpgradeItemWeightContext = Extensions_Randomization.GetRandomMember(JSONData.Get.Tuning_Game.PerPlayerTuning.DepotUpgradeItemWeightContexts);

            m_str_WarehouseUpgradeItemWeightContext = Extensions_Randomization.GetRandomMember(JSONData.Get.Tuning_Game.PerPlayerTuning.WarehouseUpgradeItemWeightContexts);

            m_str_LandExpansionItemWeightContext = Extensions_Randomization.GetRandomMember(JSONData.Get.Tuning_Game.PerPlayerTuning.LandExpansionItemWeightContexts);
        }

        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            // Lean restore codes carry no per-player contexts, so nothing is written and
            // GameContextData.PerPlayerManagerData is left as it was.
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            // pMessage must be a GameContextData; the as-cast gives null for any other message
            // type.
            var pContextGlob = pMessage as GameContextData;

            var pContext = new PerPlayerManagerData();
            pContext.DepotUpgradeItemWeightContext = m_str_DepotUpgradeItemWeightContext;
            pContext.WarehouseUpgradeItemWeightContext = m_str_WarehouseUpgradeItemWeightContext;
            pContext.LandExpansionItemWeightContext = m_str_LandExpansionItemWeightContext;

            // The nested message is stored as serialized bytes, which ReadFromRestoreCode merges
            // back into a fresh PerPlayerManagerData.
            pContextGlob.PerPlayerManagerData = pContext.ToByteString();
        }

        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            // Outside the home world the saved contexts are ignored and the values already in
            // memory are kept.
            if (!GameLogic.Get.IsInHomeWorld())
                return;

            var pContextGlob = pMessage as GameContextData;
            if (pContextGlob.PerPlayerManagerData != null)
            {
                var pContext = new PerPlayerManagerData();
                pContext.MergeFrom(pContextGlob.PerPlayerManagerData);

                // An empty saved string leaves the current value, so a pick made by Initialize
                // survives when the restore code lacks that field.
                if (!string.IsNullOrEmpty(pContext.DepotUpgradeItemWeightContext))
                    m_str_DepotUpgradeItemWeightContext = pContext.DepotUpgradeItemWeightContext;

                if (!string.IsNullOrEmpty(pContext.WarehouseUpgradeItemWeightContext))
                    m_str_WarehouseUpgradeItemWeightContext = pContext.WarehouseUpgradeItemWeightContext;

                if (!string.IsNullOrEmpty(pContext.LandExpansionItemWeightContext))
                    m_str_LandExpansionItemWeightContext = pContext.LandExpansionItemWeightContext;
            }
        }
    }
}
