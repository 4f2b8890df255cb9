/*
 * Extends the base production structure with game-side behaviour: analytics for spending on
 * rushing and on queue expansion, local "good ready" notifications, and a "free to hurry" building
 * indicator. HandleFreeIndicator runs after each change that can alter the front queue slot:
 * queueing, finishing, becoming ready to complete, and restoring onto a building. It shows the
 * indicator while slot 0 can be hurried for free but isn't ready yet. For single-slot structures,
 * the notification for a queue index waits for the slowest matching structure of the same type. It
 * is keyed by the structure spec ID, so the cancel call finds the same notification.
 */
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using System.Collections.Generic;
using UnityEngine;
using WB = RALREVAN.WB;
using WB2D = RALREVAN.WB2D;
using Util = RALREVAN.Util;

namespace Game
{
    public class ProductionStructure : WB2D.ProductionStructure
    {
        public ProductionStructure(BuildingObject pBuildingObject, int iUniqueInstanceID, ProductionStructureSpec pProductionStructureSpec)
            : base(pBuildingObject, iUniqueInstanceID, pProductionStructureSpec)
        {
        }

        public ProductionStructure(int iMode, ByteString pBytes)
            : base(iMode, pBytes)
        {

        }

        /// <summary>
        /// Every selected visual that appears in the old list is replaced independently by a random
        /// pick from the new list. Two matching entries may therefore get different new visuals,
        /// and entries not in the old list are kept.
        /// </summary>
        public void SwapProductionVisuals(List<string> lst_strOldVisualIDs, List<string> lst_strNewVisualIDs)
        {
            for (int i = 0; i < m_lst_strSelectedProductionVisuals.Count; i++)
            {
                string strOldVisualID = m_lst_strSelectedProductionVisuals[i];
                if (lst_strOldVisualIDs.Contains(strOldVisualID))
                {
                    m_lst_strSelectedProductionVisuals[i] = lst_strNewVisualIDs.GetRandomMember();
                }
            }
        }

        public override void QueueGood(int iGoodIndex, int iQueueIndex, bool bCreateLocalNotification = true)
        {
            base.QueueGood(iGoodIndex, iQueueIndex, bCreateLocalNotification);

            HandleFreeIndicator();
        }

        public override void GoodFinished(int iQueueIndex)
        {
            base.GoodFinished(iQueueIndex);

            HandleFreeIndicator();
        }

        public override void SetBuildingPostRestore(BuildingObject pBuildingObject)
        {
            base.SetBuildingPostRestore(pBuildingObject);

            HandleFreeIndicator();
        }

        public void CheckForFreeIndicator()
        {
            HandleFreeIndicator();
        }

        protected override void LogEvent_RushedProduction(ResourceCollection pCost, string strResourceRushed)
        {
            AnalyticsManager.HardCurrencySpend pProperties = new AnalyticsManager.HardCurrencySpend();

            var pResourceSpec = ResourceSpecManager.Get.GetResourceSpec(strResourceRushed);

            // The secondary action data becomes "ResourceRushed:" followed by the rushed
            // resource's unique code.
            string strData = "ResourceRushed:<NAME>";
            strData = strData.Replace("<NAME>", pResourceSpec.UniqueResourceCode);
            // Last-action data is assigned before the primary and secondary contexts are read into
            // the event properties.
            AnalyticDataManager.Get.AssignLastActionData("RushedProduction", strData);

            pProperties.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
            pProperties.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;

            var pHardCurrency = ResourceSpecManager.Get.GetResourceSpec("hc");
            pProperties.Currency_Name = pHardCurrency.UniqueResourceCode;
            // The cost count is negated, so a cost of 5 is logged as -5. The balance logged below
            // is whatever ResourceManager reports at the moment of logging.
            pProperties.Currency_Amount = -pCost.GetResourceCount("hc"); //make sure this is a negative number to indicate "spent"

            pProperties.Amount_Left = ResourceManager.Get.GetResourceCount("hc");

            AnalyticsManager.Get.LogEvent_HardCurrencySpend(pProperties);
        }

        public override void LogEvent_ExpandedQueueSlots(ResourceCollection pCost)
        {
            AnalyticsManager.HardCurrencySpend pProperties = new AnalyticsManager.HardCurrencySpend();

            // Same event shape as the rushed-production log, but the context names the building's
            // unique world object ID instead of a resource.
            AnalyticDataManager.Get.AssignLastActionData("IncreasedProductionQueue", "Building:<NAME>".Replace("<NAME>", BuildingObject.Spec.UniqueWorldObjectID));
            pProperties.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
            pProperties.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;

            var pHardCurrency = ResourceSpecManager.Get.GetResourceSpec("hc");
            pProperties.Currency_Name = pHardCurrency.UniqueResourceCode;
            pProperties.Currency_Amount = -pCost.GetResourceCount("hc"); //make sure this is a negative number to indicate "spent"

            pProperties.Amount_Left = ResourceManager.Get.GetResourceCount("hc");

            AnalyticsManager.Get.LogEvent_HardCurrencySpend(pProperties);
        }

        #region Local Notifications
        protected override void LocalNotification_GoodReady(int iQueueIndex)
        {
            ProductionAction pProdAction = ActionQueue.GetQueueSlot(iQueueIndex).QueueableAction as ProductionAction;
            // Only single-slot structures schedule this notification, and only when the slot holds
            // a ProductionAction.
            if (Spec.IsSingleSlotProduction() && pProdAction != null)
            {
                ProductionGoodSpec pGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(pProdAction.ProductionGoodSpecID);
                string strNotification;
                string strLocalNotificationID;

                // Gathers every structure that can make this good, to compare the same queue index
                // across all of them.
                List<WB.ProductionStructure> lst_pProductionStructures = ProductionStructureManager.Get.GetProductionStructures(pGoodSpec.ProductionStructureID);
                //find longest time between the ready good of this queue index for all buildings of the same type
                //so if one is done in 10 hours, but a second one is done in 24, wait for 24 to notify
                int iTimeUntilCompletion = pProdAction.GetQueueableActionInfo().MomentOfCompletion - TimeManager.Get.GetCurrentMoment();
                // Counts structures whose action at this index still has time left; it picks
                // singular or plural text and stops the notification when nothing is pending.
                int iGoodsMatchingGoodsCount = 0;
                for (int i = 0; i < lst_pProductionStructures.Count; i++)
                {
                    var pProdAction2 = lst_pProductionStructures[i].ActionQueue.GetQueueSlot(iQueueIndex).QueueableAction as ProductionAction;
                    if (pProdAction2 != null)
                    {
                        var pInfo = pProdAction2.GetQueueableActionInfo();
                        int iTime = pInfo.MomentOfCompletion - TimeManager.Get.GetCurrentMoment();
                        // Actions already complete (zero or negative time left) are neither
                        // counted nor allowed to set the wait. Example: this slot 10 units away,
                        // another 24 away, a third already done: the wait becomes 24 and the count
                        // 2.
                        if(iTime > 0)
                        {
                            //found a longer wait
                            if (iTimeUntilCompletion < iTime)
                            {
                                iTimeUntilCompletion = iTime;
                            }

                            ++iGoodsMatchingGoodsCount;
                        }
                    }
                }

                // If no structure has a pending action at this index, no notification is
                // scheduled.
                if(iGoodsMatchingGoodsCount == 0)
                {
                    //all goods they are references to are already finished
                    return;
                }

                string strNotificationKey = JSONData.Get.Tuning_Game.AppNotificationData.TextKey_SourceGoodReady;
                string strBuildingPluralKey = JSONData.Get.Tuning_WB.WorldObjectNameTextKeyPrefix + BuildingObject.Spec.UniqueWorldObjectID;
                // With more than one pending structure, "_PLURAL" is appended to both the message
                // key and the building name key before localization. The localized name then
                // replaces "<NAME>" in the message.
                if (iGoodsMatchingGoodsCount > 1)
                {
                    //multiple production structures
                    strNotificationKey += "_PLURAL";
                    strBuildingPluralKey += "_PLURAL";
                    strNotification = strNotificationKey.LocalizeKey().Replace("<NAME>", strBuildingPluralKey.LocalizeKey());
                }
                else
                {
                    strNotification = strNotificationKey.LocalizeKey().Replace("<NAME>", strBuildingPluralKey.LocalizeKey());
                }

                //the local notification id for the production structure is the structure spec id
                var pIDBuilder = Util.Text.GetSharedStringBuilder().Append("<NAME>");
                pIDBuilder.Replace("<NAME>", Spec.ProductionStructureID);
                // The builder starts as "<NAME>" and that token is replaced by the spec ID, so the
                // notification ID equals the production structure spec ID. It is shared by all
                // structures of this type, so a later schedule for the same type uses the same ID.
                strLocalNotificationID = pIDBuilder.ToString();

                // The time can still be non-positive here when this structure's own action is
                // finished and no other structure had a positive time larger than it.
                if (iTimeUntilCompletion > 0)
                {
                    // These two building IDs are checked against the NotificationSourceGoodReady
                    // setting; all others use NotificationAdvancedSourceGoodReady. Each branch
                    // passes its own numeric argument (5 or 6) to LocalNotification.
                    if(BuildingObject.Spec.UniqueWorldObjectID == "P_FlowerFieldFoundation" || BuildingObject.Spec.UniqueWorldObjectID == "P_FlowerFieldAnnex")
                    {
                        if (SettingsManager.Get.NotificationSourceGoodReady)
                        {
                            var pDataFF = new RALREVANAppNotificationManager.NotificationData(strNotification, iTimeUntilCompletion, -1);
                            RALREVANAppNotificationManager.Get.LocalNotification(pDataFF, strLocalNotificationID, 5, false);
                        }
                    }
                    else if (SettingsManager.Get.NotificationAdvancedSourceGoodReady)
                    {
                        var pData = new RALREVANAppNotificationManager.NotificationData(strNotification, iTimeUntilCompletion, -1);
                        RALREVANAppNotificationManager.Get.LocalNotification(pData, strLocalNotificationID, 6, false);
                    }

                }
            }
        }

        protected override void LocalNotification_CancelGoodReady(string strGoodID)
        {
            if (Spec.IsSingleSlotProduction())
            {
                //the local notification id for the production structure is the structure spec id
                var pIDBuilder = Util.Text.GetSharedStringBuilder().Append("<NAME>");
                pIDBuilder.Replace("<NAME>", Spec.ProductionStructureID);
                // Rebuilds the same spec-ID-based notification ID used when scheduling, so the
                // matching notification is cancelled. The good ID argument is not used.
                RALREVANAppNotificationManager.Get.CancelLocalNotification(pIDBuilder.ToString());
            }
        }

        protected override bool IsResourceFreeToHurry(string strResource)
        {
            //check for special use case where this structure has resources that must be hurried for free for a tutorial and isn't able to use normal IsResourceFree
            if (TutorialManager.Get.IsProductionStructureResourcesFreeToHurry(Spec.ProductionStructureID))
            {
                // A tutorial can force every resource of this structure to count as free to hurry,
                // whatever resource is asked about.
                return true;
            }

            return base.IsResourceFreeToHurry(strResource);
        }
        #endregion

        protected override void HandleActionReadyToComplete()
        {
            base.HandleActionReadyToComplete();

            HandleFreeIndicator();
        }

        private void HandleFreeIndicator()
        {
            // Only the front queue slot (index 0) drives the indicator. With no slots, or an empty
            // front slot, the indicator is left as it is.
            if(ActionQueue.GetNumQueueSlots() == 0)
            {
                return;
            }

            var pQueueSlot = ActionQueue.GetQueueSlot(0);
            if(pQueueSlot.QueueableAction == null)
            {
                return;
            }

            bool bIsResourceFreeToHurry;
            // The hurry cost itself is discarded; the call is made only for its out flag saying
            // whether hurrying slot 0 is free.
            GetHurryCost(0, out bIsResourceFreeToHurry);
            bool bIsQueueActionReadyToComplete = ActionQueue.HasActionReadyToComplete();

            //if free to hurry and not yet ready to complete, show the indicator
            var pBuilding = BuildingObject as BuildingObject_Game;
            if (bIsResourceFreeToHurry && !bIsQueueActionReadyToComplete)
            {
                // An indicator is added only if none is showing, so repeated calls don't stack
                // indicators.
                if(false == pBuilding.ShouldShowIndicator)
                {
                    pBuilding.AddIndicator(true, pBuilding.GetObjectInstanceString());
                }
            }
            else if(pBuilding.ShouldShowIndicator && pBuilding.IsFreeIndicator) //wouldn't be covered by the happy path above
            {
                // Removal requires the showing indicator to be the free one, so other indicator
                // kinds on the building are not removed here.
                pBuilding.RemoveIndicator();
            }
        }
    }
}
