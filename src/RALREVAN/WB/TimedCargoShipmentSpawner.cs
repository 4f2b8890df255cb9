using System;
using System.Collections.Generic;
using RALREVAN.Util;
using UnityEngine;
using Google.Protobuf;

namespace RALREVAN.WB
{
    //responsible for spawning new shipmnets after receiving signal from the port to depart
    /// consists of dict for shipment and their ports. expire shipment is replaced by 
    ///new shipments with a limited life span with a next shipment id
    public class TimedCargoShipmentSpawner : GameComponent
    {
        //singleton stuff
        private static TimedCargoShipmentSpawner s_instance;
        //dict for corresponding shipment to their port context
        private Dictionary<string,int> m_dct_strPortContext_to_iNextShipmentID = new Dictionary<string, int>();

        public TimedCargoShipmentSpawner()
        {
            s_instance = this;
        }

        public static TimedCargoShipmentSpawner Get
        {
            get { return s_instance; }

        }

        ~TimedCargoShipmentSpawner()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #region Protobuf Read AND Write

        //protobuff write function
        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            if(iMode == (int)RestoreCodeMode.Lean) return;
            ResourceOrdersContextData data = pMessage as ResourceOrdersContextData;
            TimedCargoShipmentSpawner_WorldBuilderData protobufManager =new TimedCargoShipmentSpawner_WorldBuilderData();
            foreach(KeyValuePair<string, int> pair in m_dct_strPortContext_to_iNextShipmentID)
            {
                protobufManager.KeyPortContexts.Add(pair.Key);
                protobufManager.ValueNextShipmentID.Add(pair.Value);
            }
           data.TimedCargoShipmentSpawnerData = protobufManager.ToByteString();
        }

        //protobuff read function
        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if(iMode == (int)RestoreCodeMode.Lean) return;
            ResourceOrdersContextData data = pMessage as ResourceOrdersContextData;
            TimedCargoShipmentSpawner_WorldBuilderData protobufManager = new TimedCargoShipmentSpawner_WorldBuilderData();
            protobufManager.MergeFrom(data.TimedCargoShipmentSpawnerData);
            for(int i = 0; i < protobufManager.KeyPortContexts.Count; i++)
            {
                // Adds without clearing, so reading into a spawner that already holds a context
                // throws on a repeated key.
                m_dct_strPortContext_to_iNextShipmentID.Add(protobufManager.KeyPortContexts[i], protobufManager.ValueNextShipmentID[i]);
            }
        }
        #endregion

        //refreshes all the dicts
        public void Shutdown()
        {
            m_dct_strPortContext_to_iNextShipmentID.Clear();
        }

        //spawns a new shipment based on the port context spec and places it in its corresponding shipment port
        public virtual TimedCargoShipment SpawnNewShipment(string strPortContext, int iMomentAvailable=0)
        {
            // extracting time from JSON
            int iTotalTimeAvailable_Seconds = Text.GetSecondsFromTimeText(
                JSONData.Get.Tuning_WB.TimedCargoPorts[strPortContext].TimeShipmentAvailable, Text.TimeFormat.D_H_M_S);
            // making a list of goods by the production chain estimated time

            SortedDictionary<int, List<ProductionGoodSpec>> lst_pProductionGood =
                ProductionPipelineManager.Get.GoodsByEstimatedTotalProductionTime;

            //getting the player level to determine the total min and max bundles in a parcel 
            int iPlayerLevel_XP = LevelManager.Get.GetLevel("xp");

            //getting the active port spec to get the values of different fields which will control the way parcel are spawned
            TimedCargoShipmentPortSpec pShipmentPortSpec =
                TimedCargoShipmentPortSpecManager.Get.GetPortSpec(strPortContext);

            //getting the min ,max, rows and columns of the parcel to determine its area
            int iMinCountPerParcel = pShipmentPortSpec.GetMinCountPerParcel(iPlayerLevel_XP);
            // Every count comes from the spec for the current XP level, so a level up changes the
            // next shipment but not the one already spawned.
            int iMaxCountPerParcel = pShipmentPortSpec.GetMaxCountPerParcel(iPlayerLevel_XP);
            // Parcels are grouped by resource: this is the number of distinct goods, and the next
            // value is how many parcels share each good.
            int iNumUniqueResources = pShipmentPortSpec.GetNumUniqueResources(iPlayerLevel_XP);
            int iNumParcelsPerResource = pShipmentPortSpec.GetNumParcelsPerResource(iPlayerLevel_XP);

            //using rows and columns to define number of parcel
            TimedCargoParcel[] arr_pParcel =
                new TimedCargoParcel[iNumUniqueResources * iNumParcelsPerResource];

            //declaring a hashset to not to duplicate resources
            HashSet<ProductionGoodSpec> hst_pProductionGoodSpec = new HashSet<ProductionGoodSpec>();

            //for each row a new item is created and added to the list if it passes the condition check
            for(int iParcelTypeIndex = 0; iParcelTypeIndex < iNumUniqueResources; iParcelTypeIndex++)
            {
                // The target total time differs for each resource type index, so each group may
                // come from a different time band.
                int iEstimatedTotalProductionTime =pShipmentPortSpec.GetEstimatedTotalProductionTime(iPlayerLevel_XP, iParcelTypeIndex);
                List<ProductionGoodSpec> lst_pPossibleProductionGoodSpec = new List<ProductionGoodSpec>();
                //going though all goods categorized by production time using for each and then adding them in a list if it falls in the category of the parcel
                foreach(KeyValuePair<int, List<ProductionGoodSpec>> par in lst_pProductionGood)
                {
                    // A time bucket qualifies when producing the min to max count of one good fits
                    // the target; with a 60s key, min 2, max 5 and a 200s target, 120 <= 200 <=
                    // 300 passes.
                    int iMinCountBasedOnProductionTime = par.Key * iMinCountPerParcel;
                    int iMaxCountBasedOnProductionTime = par.Key * iMaxCountPerParcel;
                    if(iMinCountBasedOnProductionTime <= iEstimatedTotalProductionTime
                       && iEstimatedTotalProductionTime <= iMaxCountBasedOnProductionTime)
                    {
                        foreach(ProductionGoodSpec pGood in par.Value)
                        {
                            // Goods already chosen for an earlier group are skipped, so each group
                            // in a shipment asks for a different good.
                            if(pGood.IsUnlockedForLevel(iPlayerLevel_XP) && !pGood.Disabled &&
                               !hst_pProductionGoodSpec.Contains(pGood))
                            {
                                lst_pPossibleProductionGoodSpec.Add(pGood);
                            }
                        }
                    }
                }

                // If no good matches, the eligible goods from the time bucket closest to the band
                // are used instead.
                if(lst_pPossibleProductionGoodSpec.Count == 0)
                {
                    int iBestDistance = int.MaxValue;
                    foreach(KeyValuePair<int, List<ProductionGoodSpec>> par in lst_pProductionGood)
                    {
                        int iDistance = System.Math.Max(par.Key * iMinCountPerParcel - iEstimatedTotalProductionTime,
                                                 iEstimatedTotalProductionTime - par.Key * iMaxCountPerParcel);
                        foreach(ProductionGoodSpec pGood in par.Value)
                        {
                            if(pGood.IsUnlockedForLevel(iPlayerLevel_XP) && !pGood.Disabled &&
                               !hst_pProductionGoodSpec.Contains(pGood))
                            {
                                if(iDistance < iBestDistance)
                                {
                                    iBestDistance = iDistance;
                                    lst_pPossibleProductionGoodSpec.Clear();
                                }
                                if(iDistance == iBestDistance)
                                    lst_pPossibleProductionGoodSpec.Add(pGood);
                            }
                        }
                    }
                }
                ProductionGoodSpec pChosenGoodSpec = lst_pPossibleProductionGoodSpec.GetRandomMember();
                hst_pProductionGoodSpec.Add(pChosenGoodSpec);
                //calculating bundle count by dividing estimated time and production time of the chosen spec
                int iCountPerBundle = Mathf.Clamp(Mathf.RoundToInt((float) iEstimatedTotalProductionTime /(float)pChosenGoodSpec.EstimatedTotalProductionTimeInSeconds), iMinCountPerParcel, iMaxCountPerParcel);
                //making rewards for the parcel to use it in printing on the UI
                ResourceCollection pReward = new ResourceCollection();
                // Rewards scale with the count, so a reward of 10 xp, count 3 and multiplier 1.5
                // gives round(45) = 45.
                pReward.SetResourceCount("xp",
                                         Mathf.RoundToInt(pChosenGoodSpec.BaseReward.GetResourceCount("xp")*iCountPerBundle * pShipmentPortSpec.GetResourceRewardMultiplier("xp")));
                pReward.SetResourceCount("sc",
                                         Mathf.RoundToInt(pChosenGoodSpec.BaseReward.GetResourceCount("sc")*iCountPerBundle * pShipmentPortSpec.GetResourceRewardMultiplier("sc")));

                for(int i = 0; i < iNumParcelsPerResource; i++)
                {
                    // Groups are stored one after another, so with 3 parcels per resource group 1
                    // fills indexes 3 to 5.
                    int iItemIndex = iParcelTypeIndex * iNumParcelsPerResource + i;

                    // All parcels in one group share the same reward collection object.
                    arr_pParcel[iItemIndex] =new TimedCargoParcel(pChosenGoodSpec.ID, iCountPerBundle, pReward);
                }
            }

            //collecting sticker cost of the resources
            ResourceCollection pCost =
                EconomyManager.Get.GetResourceCollection("TimedCargoPort_FullShipment");

            //finally shipment is made using this data
            TimedCargoShipment pNewShipment = new TimedCargoShipment(
                                                         m_dct_strPortContext_to_iNextShipmentID.TryGetValueOrInsertAndReturnNew(strPortContext),
                                                         arr_pParcel,
                                                         pCost,
                                                         iMomentAvailable,
                                                         iTotalTimeAvailable_Seconds,
                                                         JSONData.Get.Tuning_WB.TimedCargoPorts[strPortContext].MaxHelpsPerShipment);

            //a new ID is made to keep track of the shipment in the app
            m_dct_strPortContext_to_iNextShipmentID[strPortContext]++;
            // The ID is raised after being used, so the next shipment for this port gets a higher
            // one and old help tasks stop matching.
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
            return pNewShipment;
        }
    }
}
