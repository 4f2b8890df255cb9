/*
 * Builds resource orders for order boards. It first takes a tuned list of forced orders, using one
 * per spawn for each board context. Once that list is used up or absent, it generates the required
 * goods from a production time and derives the reward from each good's base reward. One shared
 * instance, set by the constructor and exposed through Get, keeps a spawn count per context. That
 * count picks the next forced order, is saved and restored through the restore-code write/read
 * pair, and is reset by ClearTimesSpawned.
 */
namespace RALREVAN.WB
{
    using Google.Protobuf;
    using RALREVAN;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class ResourceOrderSpawnManager : GameComponent
    {
        /// <summary>
        /// Holds the most recently constructed instance; the finalizer clears it only while it
        /// still points at that same object.
        /// </summary>
        private static ResourceOrderSpawnManager s_instance;
        /// <summary>
        /// Maps a board context to how many forced orders it has spawned, which is also the index
        /// of that context's next forced order.
        /// </summary>
        private Dictionary<string, int> m_dct_strOrderBoardContext_to_iTimesSpawned = new Dictionary<string, int>();

        public ResourceOrderSpawnManager()
        {
            s_instance = this;
        }

        public static ResourceOrderSpawnManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~ResourceOrderSpawnManager()
        {
            // The reference check stops an older instance's finalizer from clearing a newer
            // instance that replaced it.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Writes the spawn counts as two parallel lists, keys and counts in the same order, then
        /// stores them as a nested byte string. Lean mode writes nothing.
        /// </summary>
        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode != (int)RestoreCodeMode.Lean)
            {
                // The message must be a ResourceOrdersContextData; the cast gives null for any
                // other type.
                ResourceOrdersContextData pContextData = pMessage as ResourceOrdersContextData;
                ResourceOrderSpawnManager_WorldBuilderData pSpawnData = new ResourceOrderSpawnManager_WorldBuilderData();
                foreach (KeyValuePair<string, int> pair in this.m_dct_strOrderBoardContext_to_iTimesSpawned)
                {
                    pSpawnData.KeyOrderBoardContexts.Add(pair.Key);
                    pSpawnData.ValueNumTimesSpawned.Add(pair.Value);
                }
                pContextData.ResourceOrderSpawnManagerData = pSpawnData.ToByteString();
            }
        }

        /// <summary>
        /// Rebuilds the counts by pairing index i of the key list with index i of the value list,
        /// and skips Lean mode to match the write. Dictionary.Add throws on a key already present,
        /// so the map must not hold these contexts yet, for example after ClearTimesSpawned.
        /// </summary>
        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode != (int)RestoreCodeMode.Lean)
            {
                ResourceOrdersContextData pContextData = pMessage as ResourceOrdersContextData;
                ResourceOrderSpawnManager_WorldBuilderData pSpawnData = new ResourceOrderSpawnManager_WorldBuilderData();
                pSpawnData.MergeFrom(pContextData.ResourceOrderSpawnManagerData);
                for (int i = 0; i < pSpawnData.KeyOrderBoardContexts.Count; i++)
                {
                    this.m_dct_strOrderBoardContext_to_iTimesSpawned.Add(pSpawnData.KeyOrderBoardContexts[i], pSpawnData.ValueNumTimesSpawned[i]);
                }
            }
        }

        /// <summary>
        /// Returns a forced order while the context still has unused tuned entries, otherwise a
        /// generated one. In both cases a random requester name index is attached.
        /// </summary>
        public ResourceOrder CreateResourceOrder(string strOrderBoardContext, int iMomentAvailable = 0, int iMomentFillable = 0, bool bDeparting = false, bool bArriving = false)
        {
            float? fVarianceRoll = null;
            JSON_Tuning_WB.Tuning_ForcedResourceOrder[] arrForcedOrders;
            ResourceCollection pCollectionRequired = null;
            ResourceCollection pCollectionReward = null;
            if (JSONData.Get.Tuning_WB.ForcedResourceOrdersByResourceOrderBoardContext != null)
            {
                // When this lookup yields null, forced orders are skipped and the order is
                // generated.
                arrForcedOrders = JSONData.Get.Tuning_WB.ForcedResourceOrdersByResourceOrderBoardContext.TryGetValueOrReturnDefault<string, JSON_Tuning_WB.Tuning_ForcedResourceOrder[]>(strOrderBoardContext);
                if (arrForcedOrders != null)
                {
                    // Ensures the context has an entry before the increment below, which indexes
                    // the map directly and would throw on a missing key.
                    int iTimesSpawned = this.m_dct_strOrderBoardContext_to_iTimesSpawned.TryGetValueOrInsertAndReturnNew<string, int>(strOrderBoardContext);
                    // With three forced orders, spawns 0, 1 and 2 use entries 0, 1 and 2; the
                    // fourth spawn fails this test and falls through to generation.
                    if (iTimesSpawned < arrForcedOrders.Length)
                    {
                        pCollectionRequired = new ResourceCollection(RALREVAN.Util.Text.GetLongCountMapFromString(arrForcedOrders[iTimesSpawned].Required, false), true);
                        pCollectionReward = new ResourceCollection(RALREVAN.Util.Text.GetLongCountMapFromString(arrForcedOrders[iTimesSpawned].Reward, false), false);
                        this.m_dct_strOrderBoardContext_to_iTimesSpawned[strOrderBoardContext]++;
                        // Requests a save so the advanced count is kept.
                        GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
                    }
                }
            }
            // A null required collection here means no forced order applied.
            if (pCollectionRequired == null)
            {
                ResourceOrderBoardSpec orderBoardSpec = ResourceOrderBoardSpecManager.Get.GetOrderBoardSpec(strOrderBoardContext);
                string[] orderCategories = orderBoardSpec.OrderCategories;
                // The "xp" level drives the production time, the item limits and the reward
                // multipliers.
                int level = LevelManager.Get.GetLevel("xp", false);
                ResourceCollection pCollection = new ResourceCollection();
                pCollectionRequired = ProductionPipelineManager.Get.GetCollectionOfGoodsForEstimatedTotalProductionTime(orderBoardSpec.GetRandomProductionTime(level), level, orderCategories, orderBoardSpec.GetTargetMaxItems(level), orderBoardSpec.GetMaxDifferentItems(level));
                foreach (string strGoodCode in pCollectionRequired.GetResourceCodes())
                {
                    ResourceCollection baseReward = ProductionPipelineManager.Get.GetProductionGoodSpec(strGoodCode).BaseReward;
                    foreach (string strRewardCode in baseReward.GetResourceCodes())
                    {
                        // The absolute value scales the reward by quantity whatever the sign of
                        // the required count: a base reward of 5 sc and a required count of -3
                        // give 15 sc.
                        long iRewardCount = baseReward.GetResourceCount(strRewardCode) * Math.Abs(pCollectionRequired.GetResourceCount(strGoodCode));
                        pCollection.AddResourceCount(strRewardCode, iRewardCount);
                    }
                }
                pCollectionReward = new ResourceCollection();
                foreach (string strResourceCode in pCollection.GetResourceCodes())
                {
                    float fMultiplier = orderBoardSpec.GetResourceRewardMultiplier(strResourceCode, level);
                    // One variance roll is shared by sc and xp and made at most once per order. A
                    // variance of 0.2 gives a roll between 0.8 and 1.2.
                    if (((strResourceCode == "sc") || (strResourceCode == "xp")) && !fVarianceRoll.HasValue)
                    {
                        float fVariance = ProductionPipelineManager.Get.Tuning.MaxSCVariance[strOrderBoardContext];
                        fVarianceRoll = new float?(RALREVAN.Util.Math.GetRandomValueInRange(1f - fVariance, 1f + fVariance));
                    }
                    if (strResourceCode == "sc")
                    {
                        fMultiplier *= fVarianceRoll.Value;
                    }
                    else if (strResourceCode == "xp")
                    {
                        // The xp multiplier mirrors the sc one: a roll of 1.1 scales sc by 1.1 and
                        // xp by 0.9.
                        fMultiplier *= 2f - fVarianceRoll.Value;
                    }
                    float fRewardAmount = pCollection.GetResourceCount(strResourceCode) * fMultiplier;
                    // The cast truncates toward zero.
                    int iRewardCount = (int) fRewardAmount;
                    if (!Mathf.Approximately(fMultiplier, 0f))
                    {
                        // Any multiplier that is not about zero guarantees at least 1: an amount
                        // of 0.6 truncates to 0 and is raised to 1.
                        iRewardCount = Mathf.Max(iRewardCount, 1);
                    }
                    pCollectionReward.SetResourceCount(strResourceCode, iRewardCount);
                }
            }
            // The requester index ranges from 0 to the last index of the context's requester name
            // keys.
            return new ResourceOrder(pCollectionRequired, pCollectionReward, RALREVAN.Util.Math.GetRandomValueInRange(0, JSONData.Get.AssetMap_WB.OrderBoardInfoByContext[strOrderBoardContext].TextKeys_OrderRequesterNames.Length - 1), iMomentAvailable, iMomentFillable, bDeparting, bArriving, false);
        }

        /// <summary>
        /// After this, every context starts again from its first forced order.
        /// </summary>
        public void ClearTimesSpawned()
        {
            this.m_dct_strOrderBoardContext_to_iTimesSpawned.Clear();
        }
    }
}
