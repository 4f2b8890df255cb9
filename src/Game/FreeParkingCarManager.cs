/*
 * Runs a timed "free parking car" that appears in the world and pays out a reward when tapped,
 * with separate timing cycles for the home world and the foreign world. Update selects the current
 * world's cycle and UpdateCycle turns elapsed time into flags that mark the next car as unlocked
 * or locked and as due to show. A due car is spawned; tapping it goes through CollectFromCar and
 * TappedFreeParkingCar, which record tap moments and put the car away. m_bCanSpawn and
 * m_bWaitingToDestroy keep at most one car in play, and each change to cycle state requests a
 * save.
 */
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;
using System.Collections;
using UnityEngine;


namespace Game
{
	public class FreeParkingCarManager : GameComponent
	{
		/// <summary>
		/// Timing state for one world's cycle. The two moments hold int.MaxValue while no car has
		/// been tapped, and ShouldBeShowing is neither written to nor read from the restore code.
		/// </summary>
		public class Cycle
		{
			public int MomentTappedFirstFPC;
			public int MomentTappedLastFPC;
			public int NumUnlockedCarsTappedInCycle;
			public bool IsUnlocked;
			public bool ShouldBeShowing;
		}

		/// <summary>
		/// Both worlds' cycles sit in one object; Update, CollectFromCar and TappedFreeParkingCar
		/// always reach them through the home-world instance.
		/// </summary>
		private class PersistentData
		{
			public Game.FreeParkingCarManager.Cycle HomeWorldCycle = new Game.FreeParkingCarManager.Cycle();
			public Game.FreeParkingCarManager.Cycle ForeignWorldCycle = new Game.FreeParkingCarManager.Cycle();
		}

		public bool Upgrade_0 { get; set; }

		/// <summary>
		/// Set by the constructor, so Get returns the most recently created manager.
		/// </summary>
		private static FreeParkingCarManager s_instance = null;
		private Game.FreeParkingCarManager.PersistentData m_pData_HomeWorld = new Game.FreeParkingCarManager.PersistentData();
		private Game.FreeParkingCarManager.PersistentData m_pData_ForeignWorld = new Game.FreeParkingCarManager.PersistentData();
		private bool m_bWaitingToDestroy;
		private bool m_bCanUpdate;
		private bool m_bCanSpawn;
		private RALREVAN.WB.Car m_pFreeParkingCar;

		public static FreeParkingCarManager Get
		{
			get
			{
				return Game.FreeParkingCarManager.s_instance;
			}
		}

		public FreeParkingCarManager()
		{
			Game.FreeParkingCarManager.s_instance = this;
		}
		~FreeParkingCarManager()
		{
			// Clears the static only when it still points at this instance, so collecting an older
			// manager leaves a newer one registered.
			if (ReferenceEquals(Game.FreeParkingCarManager.s_instance, this)) Game.FreeParkingCarManager.s_instance = null;
		}

		public void InitializeForNewGame()
		{
			if (DebugOptions.Get.SkipTutorial)
			{
				SetInitialFreeParkingCar();
			}
			else
			{
				// Marks both cycles as never tapped; UpdateCycle treats int.MaxValue in the
				// last-tap moment as having waited long enough.
				GetPersistentData(true).HomeWorldCycle.MomentTappedFirstFPC = int.MaxValue;
				GetPersistentData(true).HomeWorldCycle.MomentTappedLastFPC = int.MaxValue;
				GetPersistentData(true).ForeignWorldCycle.MomentTappedFirstFPC = int.MaxValue;
				GetPersistentData(true).ForeignWorldCycle.MomentTappedLastFPC = int.MaxValue;
			}
		}
		public void AllowSpawnOfCar()
		{
			this.m_bCanSpawn = true;
			this.m_bCanUpdate = true;
		}
		public void Shutdown()
		{
			this.m_bCanSpawn = false;
			this.m_bCanUpdate = false;
			this.m_pFreeParkingCar = null;
		}
		public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			// Lean restore codes carry no data for this manager.
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}
			GameForeignWorldContextData gameForeignWorldContextData = pMessage as GameForeignWorldContextData;
			FreeParkingCarManager_GameData freeParkingCarManager_GameData = new FreeParkingCarManager_GameData();
			// Both cycles come from the home-world data object, which is where the update and tap
			// paths keep them.
			freeParkingCarManager_GameData.MomentTappedFirstFPCHome = this.m_pData_HomeWorld.HomeWorldCycle.MomentTappedFirstFPC;
			freeParkingCarManager_GameData.MomentTappedLastFPCHome = this.m_pData_HomeWorld.HomeWorldCycle.MomentTappedLastFPC;
			freeParkingCarManager_GameData.IsUnlockedHome = this.m_pData_HomeWorld.HomeWorldCycle.IsUnlocked;
			freeParkingCarManager_GameData.NumUnlockedCarsTappedInCycleHome = this.m_pData_HomeWorld.HomeWorldCycle.NumUnlockedCarsTappedInCycle;
			freeParkingCarManager_GameData.MomentTappedFirstFPCForeign = this.m_pData_HomeWorld.ForeignWorldCycle.MomentTappedFirstFPC;
			freeParkingCarManager_GameData.MomentTappedLastFPCForeign = this.m_pData_HomeWorld.ForeignWorldCycle.MomentTappedLastFPC;
			freeParkingCarManager_GameData.IsUnlockedForeign = this.m_pData_HomeWorld.ForeignWorldCycle.IsUnlocked;
			freeParkingCarManager_GameData.NumUnlockedCarsTappedInCycleForeign = this.m_pData_HomeWorld.ForeignWorldCycle.NumUnlockedCarsTappedInCycle;
			gameForeignWorldContextData.FreeParkingCarManagerData = freeParkingCarManager_GameData.ToByteString();
		}
		public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}
			GameForeignWorldContextData gameForeignWorldContextData = pMessage as GameForeignWorldContextData;
			FreeParkingCarManager_GameData freeParkingCarManager_GameData = new FreeParkingCarManager_GameData();
			freeParkingCarManager_GameData.MergeFrom(gameForeignWorldContextData.FreeParkingCarManagerData);
			// When Upgrade_0 is set the stored fields are ignored; if the "DS_FreeParkingCar"
			// action has been recorded at least once, both cycles are reset so a car is due at
			// once.
			if (this.Upgrade_0)
			{
				if (ActionTracker.Get.GetNumberOfTimesActionHasOccurred("DS_FreeParkingCar", false) > 0L)
				{
					this.SetInitialFreeParkingCar();
				}
			}
			else
			{
				// Passes false, so outside the home world this fills the foreign-world data
				// object.
				Game.FreeParkingCarManager.PersistentData persistentData = this.GetPersistentData(false);
				persistentData.HomeWorldCycle.MomentTappedFirstFPC = freeParkingCarManager_GameData.MomentTappedFirstFPCHome;
				persistentData.HomeWorldCycle.MomentTappedLastFPC = freeParkingCarManager_GameData.MomentTappedLastFPCHome;
				persistentData.HomeWorldCycle.IsUnlocked = freeParkingCarManager_GameData.IsUnlockedHome;
				persistentData.HomeWorldCycle.NumUnlockedCarsTappedInCycle = freeParkingCarManager_GameData.NumUnlockedCarsTappedInCycleHome;
				persistentData.ForeignWorldCycle.MomentTappedFirstFPC = freeParkingCarManager_GameData.MomentTappedFirstFPCForeign;
				persistentData.ForeignWorldCycle.MomentTappedLastFPC = freeParkingCarManager_GameData.MomentTappedLastFPCForeign;
				persistentData.ForeignWorldCycle.IsUnlocked = freeParkingCarManager_GameData.IsUnlockedForeign;
				persistentData.ForeignWorldCycle.NumUnlockedCarsTappedInCycle = freeParkingCarManager_GameData.NumUnlockedCarsTappedInCycleForeign;
			}
		}
		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
			if (!this.m_bCanUpdate)
			{
				return;
			}
			if (GameLogic.Get.IsInHomeWorld())
			{
				Game.FreeParkingCarManager.Cycle homeWorldCycle = this.GetPersistentData(true).HomeWorldCycle;
				JSON_Tuning_Game.JSON_FreeParkingCar.JSON_Cycle homeWorldCycleConfig = JSONData.Get.Tuning_Game.FreeParkingCar.HomeWorldCycle;
				this.UpdateCycle(homeWorldCycle, homeWorldCycleConfig);
				return;
			}
			Game.FreeParkingCarManager.Cycle foreignWorldCycle = this.GetPersistentData(true).ForeignWorldCycle;
			JSON_Tuning_Game.JSON_FreeParkingCar.JSON_Cycle foreignWorldCycleConfig = JSONData.Get.Tuning_Game.FreeParkingCar.ForeignWorldCycle;
			this.UpdateCycle(foreignWorldCycle, foreignWorldCycleConfig);
		}
		/// <summary>
		/// Ignored while m_bCanSpawn is true, meaning no spawned car is waiting to be tapped. The
		/// reward menu shown and the bLocked flag passed on both follow the current world's
		/// IsUnlocked.
		/// </summary>
		public void CollectFromCar()
		{
			if (this.m_bCanSpawn)
			{
				return;
			}
			AudioManager.Get.PlayAudio(AudioClipContext.Tap_FreeParkingCar);
			ResourceCollection resourceCollection = EconomyManager.Get.GetResourceCollection("FreeParkingCarReward", null, false, false);
			bool isCycleUnlocked = false;
			if (GameLogic.Get.IsInHomeWorld())
			{
				if (this.GetPersistentData(true).HomeWorldCycle.IsUnlocked)
				{
					isCycleUnlocked = true;
				}
				else
				{
					isCycleUnlocked = false;
				}
			}
			else if (this.GetPersistentData(true).ForeignWorldCycle.IsUnlocked)
			{
				isCycleUnlocked = true;
			}
			else
			{
				isCycleUnlocked = false;
			}
			if (isCycleUnlocked)
			{
				Menu_FreeParkingCarReward.Get.Create(resourceCollection, this.m_pFreeParkingCar.CurrentLocation);
				this.TappedFreeParkingCar(false);
				return;
			}
			Menu_FreeParkingCarReward_Locked.Get.Create(resourceCollection, this.m_pFreeParkingCar.CurrentLocation);
			this.TappedFreeParkingCar(true);
		}
		private IEnumerator Handle_WaitToDestroyCar()
		{
			// Blocks UpdateCycle from spawning another car during the put-away delay.
			this.m_bWaitingToDestroy = true;
			yield return new WaitForSeconds(JSONData.Get.Tuning_WB.Cars.Time_Scale_PutAwayCar);
			CarManager.Get.DestroyCar(this.m_pFreeParkingCar);
			this.m_pFreeParkingCar = null;
			this.m_bWaitingToDestroy = false;
			yield break;
		}
		public void Notify_WorldEditBegan()
		{
			// The reference is dropped without destroying the car, and spawning stays off until
			// Notify_WorldEditCompleted.
			this.m_pFreeParkingCar = null;
			this.m_bCanSpawn = false;
		}
		public void Notify_WorldEditCompleted()
		{
			this.m_bCanSpawn = true;
		}
		private Game.FreeParkingCarManager.PersistentData GetPersistentData(bool bAlwaysHomeWorld = false)
		{
			// Returns the home-world object outside the home world only when bAlwaysHomeWorld is
			// true.
			if (GameLogic.Get.IsInHomeWorld() || bAlwaysHomeWorld)
			{
				return this.m_pData_HomeWorld;
			}
			return this.m_pData_ForeignWorld;
		}
		public void SetInitialFreeParkingCar()
		{
			JSON_Tuning_Game.JSON_FreeParkingCar freeParkingCar = JSONData.Get.Tuning_Game.FreeParkingCar;
			Game.FreeParkingCarManager.PersistentData persistentData = this.GetPersistentData(false);
			// Backdates the first tap by exactly the restart interval, so the restart branch in
			// UpdateCycle fires once more time passes. With an interval of 3600 and a current
			// moment of 10000, the first tap is stored as 6400.
			persistentData.HomeWorldCycle.MomentTappedFirstFPC = TimeManager.Get.GetCurrentMoment() - freeParkingCar.HomeWorldCycle.GetTimeUntilCycleRestarts();
			persistentData.HomeWorldCycle.MomentTappedLastFPC = int.MaxValue;
			persistentData.HomeWorldCycle.NumUnlockedCarsTappedInCycle = 0;
			persistentData.ForeignWorldCycle.MomentTappedFirstFPC = TimeManager.Get.GetCurrentMoment() - freeParkingCar.ForeignWorldCycle.GetTimeUntilCycleRestarts();
			persistentData.ForeignWorldCycle.MomentTappedLastFPC = int.MaxValue;
			persistentData.ForeignWorldCycle.NumUnlockedCarsTappedInCycle = 0;
			this.RequestSave();
		}
		private void SpawnFreeParkingCar()
		{
			// m_bCanSpawn is cleared below even if SpawnCar returns null, so a failed spawn is not
			// retried until something sets the flag again.
			this.m_pFreeParkingCar = CarManager.Get.SpawnCar(JSONData.Get.Tuning_Game.FreeParkingCar.CarSpecID, false, true, false, true);
			if (this.m_pFreeParkingCar != null)
			{
				this.m_pFreeParkingCar.View.Handle_CarSpawn();
				this.m_pFreeParkingCar.View.ActivateGlow();
				this.m_pFreeParkingCar.View.ActivateSpecialBounce();
			}
			this.m_bCanSpawn = false;
		}
		private void UpdateCycle(Game.FreeParkingCarManager.Cycle pCycle, JSON_Tuning_Game.JSON_FreeParkingCar.JSON_Cycle pCycleConfig)
		{
			int timeSinceFirstTap = TimeManager.Get.GetTimeSinceMoment(pCycle.MomentTappedFirstFPC, false);
			int timeSinceLastTap = TimeManager.Get.GetTimeSinceMoment(pCycle.MomentTappedLastFPC, false);
			// State changes only when the cars are far enough apart (or none was ever tapped) and
			// neither reward menu is open, so nothing is recalculated while a reward is being
			// shown.
			if ((pCycle.MomentTappedLastFPC == int.MaxValue || timeSinceLastTap > pCycleConfig.GetTime_MinimumBetweenCars()) && !Menu_FreeParkingCarReward.Get.Showing && !Menu_FreeParkingCarReward_Locked.Get.Showing)
			{
				// A full cycle has passed since the first unlocked tap: the next car is unlocked
				// and the count starts over.
				if (timeSinceFirstTap > pCycleConfig.GetTimeUntilCycleRestarts())
				{
					if (!pCycle.IsUnlocked || !pCycle.ShouldBeShowing)
					{
						pCycle.IsUnlocked = true;
						pCycle.ShouldBeShowing = true;
						this.RequestSave();
					}
					if (pCycle.NumUnlockedCarsTappedInCycle > 0)
					{
						pCycle.NumUnlockedCarsTappedInCycle = 0;
						this.RequestSave();
					}
				}
				else if (pCycle.NumUnlockedCarsTappedInCycle == 1 && timeSinceFirstTap > pCycleConfig.GetTimeUntilSecondUnlocked())
				{
					if (!pCycle.IsUnlocked || !pCycle.ShouldBeShowing)
					{
						pCycle.IsUnlocked = true;
						pCycle.ShouldBeShowing = true;
						this.RequestSave();
					}
				}
				else if (!pCycle.IsUnlocked && timeSinceLastTap > pCycleConfig.GetTimeUntilNextLocked() && !pCycle.ShouldBeShowing)
				{
					pCycle.ShouldBeShowing = true;
					this.RequestSave();
				}
			}
			// Spawning is a separate step, so a car flagged earlier but blocked by a world edit or
			// a put-away delay appears as soon as those clear.
			if (this.m_bCanSpawn && !this.m_bWaitingToDestroy && pCycle.ShouldBeShowing)
			{
				this.SpawnFreeParkingCar();
			}
		}
		private void CollectForCycle(Game.FreeParkingCarManager.Cycle pCycle, JSON_Tuning_Game.JSON_FreeParkingCar.JSON_Cycle pCycleConfig, bool bLocked)
		{
			// Only unlocked taps count toward the cycle, and the first one sets the moment that
			// the restart and second-unlock timers measure from.
			if (!bLocked)
			{
				if (pCycle.NumUnlockedCarsTappedInCycle == 0)
				{
					pCycle.MomentTappedFirstFPC = TimeManager.Get.GetCurrentMoment();
				}
				pCycle.NumUnlockedCarsTappedInCycle++;
			}
			// Every tap, locked or not, restarts the minimum-gap and locked-car timers and hides
			// the car until UpdateCycle flags it again.
			pCycle.MomentTappedLastFPC = TimeManager.Get.GetCurrentMoment();
			pCycle.IsUnlocked = false;
			pCycle.ShouldBeShowing = false;
			this.RequestSave();
		}
		public void Notify_RewardAccepted()
		{
			EventHandler.Get.Notify_ActionOccurred("ClickFreeParkingCar", 1L, true, false);
		}
		public void TappedFreeParkingCar(bool bLocked)
		{
			Game.FreeParkingCarManager.Cycle cycle;
			JSON_Tuning_Game.JSON_FreeParkingCar.JSON_Cycle pCycleConfig;
			if (GameLogic.Get.IsInHomeWorld())
			{
				cycle = this.GetPersistentData(true).HomeWorldCycle;
				pCycleConfig = JSONData.Get.Tuning_Game.FreeParkingCar.HomeWorldCycle;
			}
			else
			{
				cycle = this.GetPersistentData(true).ForeignWorldCycle;
				pCycleConfig = JSONData.Get.Tuning_Game.FreeParkingCar.ForeignWorldCycle;
			}
			this.CollectForCycle(cycle, pCycleConfig, bLocked);
			if (this.m_pFreeParkingCar != null)
			{
				this.m_pFreeParkingCar.View.Handle_CarPutAway();
				this.m_pFreeParkingCar.View.DeactivateGlow();
				this.m_pFreeParkingCar.View.DeactivateSpecialBounce();
				// Destruction waits for the put-away time, and m_pFreeParkingCar is cleared only
				// after the car is destroyed.
				RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(Handle_WaitToDestroyCar(), string.Empty));
			}
			// Set even when no car object exists, so UpdateCycle can spawn the next one once the
			// cycle flags allow it.
			this.m_bCanSpawn = true;
		}
		private void RequestSave()
		{
			// Saves under the foreign-world context whichever world is active.
			GameSaver.Get.RequestSave((int)SaveGameContext.Game_ForeignWorld);
		}
	}
}
