/*
 * Wraps one production run of a good as a queueable action. It is built either from a
 * ProductionGoodSpec, which sets the total duration and a reward of the good plus xp, or from
 * saved bytes through ReadData. WriteData is the inverse, storing the QueueableActionInfo as a
 * nested byte string next to the good's spec ID. Start passes the previous action's overflow time
 * to that info and plays the good's production audio.
 */
using System.Collections;
using System.Collections.Generic;
using Google.Protobuf;
using UnityEngine;

namespace RALREVAN.WB
{
    public class ProductionAction : IQueueableAction
    {
        public ProductionAction(ProductionGoodSpec pGoodSpec)
        {
            m_strProductionGoodSpecID = pGoodSpec.ID;
            m_pQueueableActionInfo.SetTotalDuration(pGoodSpec.ProductionTime);

            // create reward collection
            int iAmountCreated = pGoodSpec.GetAmountCreatedForLevel(LevelManager.Get.GetLevel("xp"));
            ResourceCollection pReward = new ResourceCollection(); 

            pReward.SetResourceCount(pGoodSpec.ID, iAmountCreated);
            pReward.SetResourceCount("xp", pGoodSpec.XPAwarded);
            m_pQueueableActionInfo.SetReward(pReward);
        }

        /// <summary>
        /// iMode is passed unchanged to QueueableActionInfo.ReadData.
        /// </summary>
        public ProductionAction(int iMode, ByteString pBytes)
        {
            ReadData(iMode, pBytes);
        }

        #region accessors

        public string ProductionGoodSpecID { get { return m_strProductionGoodSpecID; } }

        #endregion

        public IMessage WriteData(int iMode)
        {
            ProductionActionData pData = new ProductionActionData();
            pData.QueueableActionInfo = m_pQueueableActionInfo.WriteData(iMode).ToByteString();
            pData.ProductionGoodSpecID = m_strProductionGoodSpecID;
            return pData;
        }

        public bool ShouldRemoveFromQueueImmediatelyUponCompletion()
        {
            // for now all production pipeline actions are meant to be immediately removed from queue
            return true;
        }

        public QueueableActionInfo GetQueueableActionInfo()
        {
            return m_pQueueableActionInfo;
        }

        public void Start(int iOverflowCompletionTimeOfPreviousAction)
        {
            m_pQueueableActionInfo.Start(iOverflowCompletionTimeOfPreviousAction);

            ProductionGoodSpec pGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(m_strProductionGoodSpecID);

            int iLoopHandle = AudioManager.Get.GetAudioClipContext(pGoodSpec.AudioClipContextOnProduction);
            // A handle of -1 is skipped, so a good with no matching clip context starts silently.
            if (iLoopHandle != -1)
            {
                AudioManager.Get.PlayAudio(iLoopHandle);
            }
        }

        public string GetSpriteAssetForQueueSlot()
        {
            return ResourceSpecManager.Get.GetAsset(m_strProductionGoodSpecID, "Production Structure Queue Icon");
        }

        public string GetSpriteID()
        {
            return m_strProductionGoodSpecID;
        }

        protected void ReadData(int iMode, ByteString pBytes)
        {
            ProductionActionData pData = new ProductionActionData();
            pData.MergeFrom(pBytes);
            m_pQueueableActionInfo.ReadData(iMode, pData.QueueableActionInfo);
            m_strProductionGoodSpecID = pData.ProductionGoodSpecID;
        }

        private string m_strProductionGoodSpecID;
        /// <summary>
        /// Initialized inline, so it already exists when the byte-string constructor calls
        /// ReadData.
        /// </summary>
        private QueueableActionInfo m_pQueueableActionInfo = new QueueableActionInfo();
    }
}
