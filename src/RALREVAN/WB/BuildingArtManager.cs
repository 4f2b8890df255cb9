/*
 * Tracks two things for each unique world object ID: which art configuration the building
 * currently shows, and which paid configurations have been bought. Both are saved through the
 * restore code. GetArtConfigForBuilding returns the stored index and advances it to the next
 * available config. A config is available when it has no cost or when its index is in the
 * building's purchased list. PurchaseArtConfig adds to that list after confirmation and payment,
 * and both kinds of change request a save of the Misc context. Shutdown empties both maps, and
 * ReadFromRestoreCode expects them empty before it refills them.
 */
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.TK2D;
using UnityEngine;

namespace RALREVAN.WB {
    public class BuildingArtManager : GameComponent {
        private static BuildingArtManager s_instance = null;

        //HASHTABLES
        private Dictionary<string, int> m_dct_strObjectID_to_iArtConfigIndex = new Dictionary<string, int>();
        /// <summary>
        /// Each object ID maps to the art config indices bought for it; an index listed here makes
        /// a costed config available.
        /// </summary>
        private Dictionary<string, List<int>> m_dct_strObjectID_to_lstPurchasedArtConfigs = new Dictionary<string, List<int>>();

        public BuildingArtManager() { s_instance = this; }

        ~BuildingArtManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }


        public static BuildingArtManager Get { get { return s_instance; } }

        //This is one of the few classes that writes to restore code that is outside of the framework library - may need to make sure this class is as modable as possible for lock and key restore code scripts.
        public void WriteToRestoreCode(IMessage pMessage, int iMode) {
            // In Lean mode nothing is written, so the BuildingArtManagerData field keeps whatever
            // it held.
            if (iMode == (int)RestoreCodeMode.Lean) { return; } //Do not write this data to client save files.

            // The message is expected to be a MiscContextData, since the serialized bytes end up
            // on its BuildingArtManagerData field.
            MiscContextData pImplementation = pMessage as MiscContextData;

            BuildingArtManager_WorldBuilderData pData = new BuildingArtManager_WorldBuilderData();
            // Each map is flattened into parallel repeated fields. The key at position i in
            // KeyObjectID pairs with position i in ValueArtConfigIndex, and the purchased lists
            // work the same way, wrapped one message per building.
            foreach (KeyValuePair<string, int> pair in m_dct_strObjectID_to_iArtConfigIndex) {
                pData.KeyObjectID.Add(pair.Key);
                pData.ValueArtConfigIndex.Add(pair.Value);
            }
            foreach (KeyValuePair<string, List<int>> purchasedPair in m_dct_strObjectID_to_lstPurchasedArtConfigs) {
                pData.KeyObjectIDPurchased.Add(purchasedPair.Key);

                PurchasedArtConfigs_WorldBuilderData pPurchasedArtData = new PurchasedArtConfigs_WorldBuilderData();

                List<int> lst_iPurchasedConfigs = purchasedPair.Value;
                for (int i = 0; i < lst_iPurchasedConfigs.Count; i++) {
                    pPurchasedArtData.ArtConfigs.Add(lst_iPurchasedConfigs[i]);
                }

                pData.ValueArtConfigsPurchased.Add(pPurchasedArtData);
            }

            pImplementation.BuildingArtManagerData = pData.ToByteString();
        }

        public void ReadFromRestoreCode(IMessage pMessage, int iMode) {
            if (iMode == (int)RestoreCodeMode.Lean) { return; } //Do not write this data to client save files. This will throw errors if we were to read from an empty string

            MiscContextData pImplementation = pMessage as MiscContextData;

            BuildingArtManager_WorldBuilderData pData = new BuildingArtManager_WorldBuilderData();
            pData.MergeFrom(pImplementation.BuildingArtManagerData);

            // Entries are rebuilt by position from the parallel fields. Dictionary.Add throws on a
            // key already present, so the maps must be empty, as after Shutdown, before reading.
            for (int i = 0; i < pData.KeyObjectID.Count; i++) {
                m_dct_strObjectID_to_iArtConfigIndex.Add(pData.KeyObjectID[i], pData.ValueArtConfigIndex[i]);
            }
            for (int i = 0; i < pData.KeyObjectIDPurchased.Count; i++) {
                PurchasedArtConfigs_WorldBuilderData pPurchasedArtData = pData.ValueArtConfigsPurchased[i];
                List<int> lst_iPurchasedConfigs = new List<int>();
                for (int j = 0; j < pPurchasedArtData.ArtConfigs.Count; j++) {
                    lst_iPurchasedConfigs.Add(pPurchasedArtData.ArtConfigs[j]);
                }

                m_dct_strObjectID_to_lstPurchasedArtConfigs.Add(pData.KeyObjectIDPurchased[i], lst_iPurchasedConfigs);
            }
        }

        public void Shutdown() {
            m_dct_strObjectID_to_iArtConfigIndex.Clear();
            m_dct_strObjectID_to_lstPurchasedArtConfigs.Clear();
        }

        public int GetArtConfigForBuilding(BuildingSpec pBuildingSpec) {
            // A spec with zero or one art spec always uses index 0, so nothing is stored and no
            // save is requested.
            if (pBuildingSpec.AllArtSpecs.Count <= 1) { return 0; } //We'll store nothing, as the indexs are set to 0 by default.

            string strKey = pBuildingSpec.UniqueWorldObjectID;
            // The stored index is read before the entry is advanced, so the caller gets the
            // current config and the next call gets the following available one. With 3 configs, 1
            // stored and only 0 and 1 available, this returns 1 and stores 0.
            int iArtConfig = m_dct_strObjectID_to_iArtConfigIndex.TryGetValueOrInsertAndReturnNew(strKey);
            m_dct_strObjectID_to_iArtConfigIndex[strKey] = GetNextArtConfig(pBuildingSpec);

            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);

            return iArtConfig;
        }

        public bool IsArtConfigAvailable(BuildingSpec pBuildingSpec, int iArtConfigIndex) {
            // A config with no cost counts as available without any purchase record.
            return pBuildingSpec.GetArtConfigCost(iArtConfigIndex) == null || m_dct_strObjectID_to_lstPurchasedArtConfigs.TryGetValueOrInsertAndReturnNew(pBuildingSpec.UniqueWorldObjectID).Contains(iArtConfigIndex);
        }

        public void PurchaseArtConfig(WorldObject pWorldObject, BuildingSpec pBuildingSpec, int iArtConfigIndex, RALREVAN.TK2D.Button pButton, bool bIsFree) {
            ResourceCollection pCost = bIsFree ? new ResourceCollection() : pBuildingSpec.GetArtConfigCost(iArtConfigIndex);
            // With hard-currency confirmation on, the first click only shows the tap-again text
            // and buys nothing, even when bIsFree is set; the purchase runs on a later click.
            if (SettingsManager.Get.HardCurrencyConfirmation && pButton.IsFirstClick()) {
                //Do not use LogClick_TappedHardCurrencyButton here - the click is being logged for purchasing building art.

                FloatingTextPresentationManager.Get.PresentText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(), JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, pButton.transform.gameObject);
            }
            else {
                if (ResourceManager.Get.CanAffordTransaction(pCost)) {
                    //Purchase art config.
                    m_dct_strObjectID_to_lstPurchasedArtConfigs.TryGetValueOrInsertAndReturnNew(pBuildingSpec.UniqueWorldObjectID).Add(iArtConfigIndex);

                    GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);

                    ResourceManager.Get.ApplyTransaction(pCost);

                    //Doober feedback for purchasing.
                    DooberTransactionManager.DooberTransactionCreationSpec pDooberCreationSpec = new DooberTransactionManager.DooberTransactionCreationSpec(pCost, pWorldObject.GridLocation.ToV2(), 0.3f, "Upgrade Doober End", "Upgrade Doober Shadow", "SpentHC_Grid", DooberTransaction.DooberPositionType.Grid);
                    DooberTransactionManager.Get.CreateDooberTransaction(pDooberCreationSpec);

                    LogEvent_PurchasedBuildingArt(pCost, pBuildingSpec.UniqueWorldObjectID);
                }
                else { //Piggyback on the existing upgrade context - it works well, and we shouldn't ever have both buttons up at once.
                    if (FeaturesManager.Get.IsFeatureEnabled("IAP")) {
                        // The store opens on the first resource code in the cost.
                        Menu_ResourceStore.Get.Create(new List<string>(pCost.GetResourceCodes())[0], "Purchase", "Building Art Config");
                    } else {
                        JSON_IAP_Base pIAPContext = JSONData.Get.IAP_Base;
                        FloatingTextPresentationManager.Get.PresentText(pIAPContext.IAPDisabled_FloatTextKey, pIAPContext.IAPDisabled_NoResourceMessage.LocalizeKey(), pIAPContext.IAPDisabled_FloatTextKey, pButton.transform.gameObject, 10);
                        FloatingTextPresentationManager.Get.PresentText(pIAPContext.IAPDisabled_ResourceDetail_FloatTextKey, pIAPContext.IAPDisabled_ResourceDetailMessage.LocalizeKey(), pIAPContext.IAPDisabled_ResourceDetail_FloatTextKey, pButton.transform.gameObject, 0, "hc");
                    }
                }
            }

        }

        /// <summary>
        /// An empty hook, called only after a completed purchase, with the cost that was applied
        /// (empty when free).
        /// </summary>
        protected virtual void LogEvent_PurchasedBuildingArt(ResourceCollection pCost, string strUniqueBuildingCode) {
        }

        //INTERNALS
        private int GetNextArtConfig(BuildingSpec pBuildingSpec) {
            string strKey = pBuildingSpec.UniqueWorldObjectID;
            int iCurrentConfig = m_dct_strObjectID_to_iArtConfigIndex[strKey]; //Guaranteed to exist since every building gets a config index stored when the building is placed.


            //Loop through the configs until we find an unlocked config. 
            int iNewConfig = iCurrentConfig;
            // The search starts one past the current index and wraps to 0 when it reaches the art
            // spec count. If no other config is available, the loop comes back to the current
            // index and keeps it. With 4 configs and current 3, i starts at 4, wraps straight to
            // 0, then checks 0, 1 and 2.
            for (int i = iCurrentConfig + 1; i != iCurrentConfig; ++i) {
                if (i == pBuildingSpec.AllArtSpecs.Count) { i = 0; }

                if (IsArtConfigAvailable(pBuildingSpec, i)) {
                    iNewConfig = i;
                    break;
                }
            }

            return iNewConfig;
        }
    }
}
