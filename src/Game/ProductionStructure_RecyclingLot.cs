/*
 * Spawns a recycling truck car after a tuned delay while the action queue has a started action
 * that is not yet ready to complete. Once an action is ready, the truck is removed with a put-away
 * animation. Update drives this each frame in the home world. It computes a return moment, sets a
 * waiting flag and starts a tracked spawn coroutine, which checks the queue again before spawning.
 * Only the return moment is saved, next to the base data; the truck reference is not written.
 * Spawning is skipped while the world editor menu is showing.
 */
namespace Game
{
    using Google.Protobuf;
    using RALREVAN;
    using RALREVAN.WB;
    using System.Collections;
    using UnityEngine;
    using Util = RALREVAN.Util;

    public class ProductionStructure_RecyclingLot : ProductionStructure
    {
        /// <summary>
        /// The live truck, or null when none. Update and Notify_WorldEditBegan both clear it.
        /// </summary>
        private Car_Game m_pRecyclingTruck;
        /// <summary>
        /// An absolute moment from TimeManager, not a duration. It is written and read with the
        /// save data.
        /// </summary>
        private int m_iMomentForTruckToReturn;
        /// <summary>
        /// Set before the spawn coroutine starts so that Update does not start a second one during
        /// the delay.
        /// </summary>
        private bool m_bWaitingOnSpawn;

        public ProductionStructure_RecyclingLot(RALREVAN.WB.BuildingObject pBuildingObject, int iUniqueInstanceID, ProductionStructureSpec pProductionStructureSpec) : base(pBuildingObject, iUniqueInstanceID, pProductionStructureSpec)
        {
        }

        public ProductionStructure_RecyclingLot(int iMode, ByteString pBytes) : base(iMode, pBytes)
        {
        }

        private IEnumerator Handle_WaitForSpawn()
        {
            yield return new WaitForSeconds(JSONData.Get.Tuning_Game.RecyclingLotTruck.Time_WaitForSpawn);
            // The conditions are checked again after the wait because the queue or editor state
            // may have changed during the delay.
            if (ActionQueue.HasActionThatIsStarted() && (!ActionQueue.HasActionReadyToComplete() && ((this.m_pRecyclingTruck == null) && this.CanSpawnRecyclingTruck())))
            {
                this.m_pRecyclingTruck = CarManager.Get.SpawnCar(base.BuildingObject.GridLocation.ToV2(), JSONData.Get.Tuning_Game.RecyclingLotTruck.CarSpecID, false, true, false, false) as Car_Game;
                // The closest destination point to the building is used as the truck's starting
                // road point.
                RoadFlowManager.RoadPoint pStartRoadPoint = this.GetRecyclingTruckEndPoint();
                this.m_pRecyclingTruck.StartRecyclingTruckAI(pStartRoadPoint, this);
                this.m_pRecyclingTruck.View.Handle_CarSpawn();
                GameSaver.Get.RequestSave(SaveGameContexts.Get.QueueableActions);
            }
            // Cleared whether or not a truck spawned, so Update can schedule another attempt on a
            // later frame.
            this.m_bWaitingOnSpawn = false;
        }

        private IEnumerator Handle_WaitToDestroyCar(Car pRecyclingTruck)
        {
            yield return new WaitForSeconds(JSONData.Get.Tuning_WB.Cars.Time_Scale_PutAwayCar);
            // The delay lets the put-away view play before the car is removed.
            CarManager.Get.DestroyCar(pRecyclingTruck);
        }

        public override void GoodFinished(int iQueueIndex)
        {
            base.GoodFinished(iQueueIndex);
        }

        public RALREVAN.WB.RoadFlowManager.RoadPoint GetRecyclingTruckEndPoint()
        {
            return CarManager.Get.GetClosestDestinationPoint(base.BuildingObject.GridLocation.ToV2());
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);
            if (GameLogic.Get.IsInHomeWorld() && ActionQueue.HasActionThatIsStarted())
            {
                if (!ActionQueue.HasActionReadyToComplete())
                {
                    if (((this.m_pRecyclingTruck == null) && !this.m_bWaitingOnSpawn) && this.CanSpawnRecyclingTruck())
                    {
                        // For example, if the queue empties in 600 s and the tuned text gives 120
                        // s, netSeconds is 480 and the truck's moment is 480 s from now. An offset
                        // larger than the remaining time makes netSeconds negative.
                        int returnOffsetSeconds = Util.Text.GetSecondsFromTimeText(JSONData.Get.Tuning_Game.RecyclingLotTruck.TimeText_BeforeCompletionToReturn, Util.Text.TimeFormat.D_H_M_S);
                        int netSeconds = ActionQueue.GetTimeUntilQueueIsEmpty() - returnOffsetSeconds;
                        this.m_iMomentForTruckToReturn = TimeManager.Get.GetFutureMomentFromNow(netSeconds);
                        this.m_bWaitingOnSpawn = true;
                        RALREVANEngine.Get.StartCoroutine(ProductionStructureManager.Get.TrackCoroutine(this.Handle_WaitForSpawn(), ""));
                    }
                }
                else if (this.m_pRecyclingTruck != null)
                {
                    // The field is nulled right after scheduling destruction, so later frames do
                    // not put the same truck away again.
                    this.m_pRecyclingTruck.StopActions();
                    this.m_pRecyclingTruck.View.Handle_CarPutAway();
                    RALREVANEngine.Get.StartCoroutine(ProductionStructureManager.Get.TrackCoroutine(this.Handle_WaitToDestroyCar(this.m_pRecyclingTruck), ""));
                    this.m_pRecyclingTruck = null;
                }
            }
        }

        public override void QueueGood(int iGoodIndex, int iQueueIndex, bool bCreateLocalNotification = true)
        {
            base.QueueGood(iGoodIndex, iQueueIndex, bCreateLocalNotification);
        }

        public override Google.Protobuf.IMessage WriteData(int iMode)
        {
            return new ProductionStructure_RecyclingLotData {
                BaseData = base.WriteData(iMode).ToByteString(),
                MomentForTruckToReturn = this.m_iMomentForTruckToReturn
            };
        }

        public void Notify_WorldEditBegan()
        {
            // Only drops the reference; the car itself is not stopped or destroyed here.
            this.m_pRecyclingTruck = null;
        }

        private bool CanSpawnRecyclingTruck()
        {
            return !Menu_WorldEditor.Get.Showing;
        }

        protected override void ReadData(int iMode, ByteString pBytes)
        {
            // The base structure's data is nested as bytes inside this wrapper message, matching
            // what WriteData produces.
            ProductionStructure_RecyclingLotData data = new ProductionStructure_RecyclingLotData();
            data.MergeFrom(pBytes);
            base.ReadData(iMode, data.BaseData);
            this.m_iMomentForTruckToReturn = data.MomentForTruckToReturn;
        }

        public int MomemtForTruckToReturn =>
            this.m_iMomentForTruckToReturn;
    }
}
