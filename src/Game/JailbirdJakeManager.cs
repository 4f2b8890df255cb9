/*
 * Spawns a single wandering character on a timer, removes it automatically if it is left alone too
 * long, and rewards the player when it is collected. Update runs only while the character is not
 * caught. With spawn checking on, it creates the character once the spawn moment passes. Otherwise
 * it removes an existing character once the removal moment passes and schedules the next spawn
 * using the appearance interval. Collecting shows a reward and schedules the next spawn using the
 * collect interval; the character stays in place until CollectJailbirdJake animates it out.
 * Moments are stored per world and saved in the foreign-world context message, except in lean
 * mode.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;
using RALREVAN.WB2D;

using UnityEngine;
using System.Collections;
using Google.Protobuf;

namespace Game
{
	public class JailbirdJakeManager : GameComponent
	{
		/// <summary>
		/// TimeManager moments for the next spawn and the next automatic removal, one pair for the
		/// home world and one for other worlds.
		/// </summary>
		private class PersistentData
		{
			public int m_iNextTimeToSpawnPerson_Home;
			public int m_iNextTimeToSpawnPerson_Foreign;
			public int m_iNextTimeToAutoRemove_Home;
			public int m_iNextTimeToAutoRemove_Foreign;
		}
		
		private static JailbirdJakeManager s_instance;
		/// <summary>
		/// True while waiting to spawn. SpawnPerson clears it, and scheduling sets it again only if
		/// the feature is enabled.
		/// </summary>
		private bool m_bCheckForPersonSpawn;
		/// <summary>
		/// While true, Update does nothing at all; DestroyPerson is the only place that clears it.
		/// </summary>
		private bool m_bJailbirdJakeCaught;
		private PersistentData m_pData_HomeWorld = new PersistentData();
		private PersistentData m_pData_ForeignWorld = new PersistentData();

		/// <summary>
		/// Null whenever no character is in the world.
		/// </summary>
		private Person_Game m_pJailbirdJake;
		
		public JailbirdJakeManager()
		{
			s_instance = this;
		}

		public static JailbirdJakeManager Get
		{
			get
			{
				return s_instance;
			}
		}

		~JailbirdJakeManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public void InitializeForNewGame()
		{
			// Both calls use the collect interval, because the parameter defaults to true.
			SetSpawnForNextPerson_Home();
			SetSpawnForNextPerson_Foriegn();
		}
		public void AllowSpawnOfPerson()
		{
			// As after a world edit, only when no character is present.
			if(m_pJailbirdJake == null)
			{
				m_bCheckForPersonSpawn = FeaturesManager.Get.IsFeatureEnabled("JailbirdJake");
			}
		}
		public void Shutdown()
		{
			m_bCheckForPersonSpawn = false;
		}

		public void WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			if(iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			// The message must be a GameForeignWorldContextData; any other type makes the cast
			// yield null and the property access throw.
			GameForeignWorldContextData pContextData = pMessage as GameForeignWorldContextData;

			JailbirdJakeManager_GameData pData = new JailbirdJakeManager_GameData();

			// All four saved values come from the home world record.
			pData.NextTimeToSpawnPersonHome = m_pData_HomeWorld.m_iNextTimeToSpawnPerson_Home;
			pData.NextTimeToSpawnPersonForeign = m_pData_HomeWorld.m_iNextTimeToSpawnPerson_Foreign;
			pData.NextTimeToAutoRemoveHome = m_pData_HomeWorld.m_iNextTimeToAutoRemove_Home;
			pData.NextTimeToAutoRemoveForeign = m_pData_HomeWorld.m_iNextTimeToAutoRemove_Foreign;

			pContextData.JailbirdJakeManagerData = pData.ToByteString();
		}
		public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			if(iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			GameForeignWorldContextData pContextData = pMessage as GameForeignWorldContextData;

			JailbirdJakeManager_GameData pData = new JailbirdJakeManager_GameData();

			pData.MergeFrom(pContextData.JailbirdJakeManagerData);

			// Passing false picks the foreign record whenever the restore happens outside the home
			// world.
			PersistentData pPersistentData = GetPersistentData(false);
			pPersistentData.m_iNextTimeToSpawnPerson_Home = pData.NextTimeToSpawnPersonHome;
			pPersistentData.m_iNextTimeToSpawnPerson_Foreign = pData.NextTimeToSpawnPersonForeign;
			pPersistentData.m_iNextTimeToAutoRemove_Home = pData.NextTimeToAutoRemoveHome;
			pPersistentData.m_iNextTimeToAutoRemove_Foreign = pData.NextTimeToAutoRemoveForeign;
		}

		public override void Update(float fDeltaTime)
		{
			// Skipping everything while caught, base.Update included, keeps the timers from
			// spawning or removing anything during the collect animation.
			if(m_bJailbirdJakeCaught == false)
			{
				base.Update(fDeltaTime);

				if(m_bCheckForPersonSpawn == true)
				{
					// The home world uses its own spawn moment; other worlds use the foreign one,
					// with NPC worlds taking part only when tuning allows the character there.
					if(GameLogic.Get.IsInHomeWorld() == true)
					{
						// Every lookup here passes true, so it reads the home world record in
						// every world.
						if(TimeManager.Get.HasMomentBeenReached(GetPersistentData(true).m_iNextTimeToSpawnPerson_Home) == true)
						{
							SpawnPerson();
						}
					}
					else if(GameLogic.Get.IsInNPCWorld() == false || JSONData.Get.Tuning_Game.NPCWorld.AllowJailbirdJake == true)
					{
						if(TimeManager.Get.HasMomentBeenReached(GetPersistentData(true).m_iNextTimeToSpawnPerson_Foreign) == true)
						{
							SpawnPerson();
						}
					}
				}
				else if(m_pJailbirdJake != null)
				{
					if(GameLogic.Get.IsInHomeWorld() == true)
					{
						if(TimeManager.Get.HasMomentBeenReached(GetPersistentData(true).m_iNextTimeToAutoRemove_Home) == true)
						{
							// After an automatic removal, the next spawn uses the appearance
							// interval rather than the collect interval.
							DestroyPerson();
							SetSpawnForNextPerson_Home(false);
						}
					}
					else if(GameLogic.Get.IsInNPCWorld() == false || JSONData.Get.Tuning_Game.NPCWorld.AllowJailbirdJake == true)
					{
						if(TimeManager.Get.HasMomentBeenReached(GetPersistentData(true).m_iNextTimeToAutoRemove_Foreign) == true)
						{
							DestroyPerson();
							SetSpawnForNextPerson_Foriegn(false);
						}
					}
				}
			}
		}

		public void CollectFromPerson()
		{
			m_bJailbirdJakeCaught = true;

			// The character stops updating but stays in the world; while caught, Update no longer
			// checks its removal timer.
			m_pJailbirdJake.Updating = false;

			AudioManager.Get.PlayAudio(AudioClipContext.Tap_JailbirdJake);

			ResourceCollection pReward;
			pReward = EconomyManager.Get.GetResourceCollection("JailbirdJakeReward");
			// The reward popup is placed at the character's grid location, which is read before
			// the character is destroyed.
			Menu_GoToJailReward.Get.Create(pReward, m_pJailbirdJake.GridLocation);

			// In an NPC world where tuning disallows the character, no next spawn is scheduled.
			if(GameLogic.Get.IsInHomeWorld() == true)
			{
				SetSpawnForNextPerson_Home();
			}
			else if(GameLogic.Get.IsInNPCWorld() == false || JSONData.Get.Tuning_Game.NPCWorld.AllowJailbirdJake == true)
			{
				SetSpawnForNextPerson_Foriegn();
			}
		}

		public void Notify_WorldEditBegan()
		{
			m_bCheckForPersonSpawn = false;
		}
		public void Notify_WorldEditCompleted()
		{
			// Spawning resumes after an edit only if no character exists and the feature is
			// enabled.
			if(m_pJailbirdJake == null)
			{
				m_bCheckForPersonSpawn = FeaturesManager.Get.IsFeatureEnabled("JailbirdJake");
			}
		}

		public void CollectJailbirdJake()
		{
			// Starts the bounce-out animation as a coroutine; the character is destroyed only when
			// that animation ends.
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(AnimateOutJailbirdJake()));
		}
		private void DestroyPerson()
		{
			// Clearing the caught flag lets Update run again.
			m_bJailbirdJakeCaught = false;
			PersonManager.Get.DestroyPerson(m_pJailbirdJake);
			m_pJailbirdJake = null;
		}

		private void SetSpawnForNextPerson_Home(bool bForCollection=true)
		{
			int iSecondsToNextSpawn;
			if(bForCollection == true)
			{
				// Tuning time text is converted to seconds and added to now. bForCollection
				// selects the collect interval; false selects the appearance interval used after
				// an automatic removal.
				iSecondsToNextSpawn = JSONData.Get.Tuning_Game.JailbirdJake.Time_BetweenCollect_Home.GetSecondsFromTimeText();
			}
			else
			{
				iSecondsToNextSpawn = JSONData.Get.Tuning_Game.JailbirdJake.Time_BetweenAppearances.GetSecondsFromTimeText();
			}
			GetPersistentData(true).m_iNextTimeToSpawnPerson_Home = TimeManager.Get.GetFutureMomentFromNow(iSecondsToNextSpawn);

			// Spawn checking is re-armed only when the feature is enabled, so a disabled feature
			// stops further spawns.
			m_bCheckForPersonSpawn = FeaturesManager.Get.IsFeatureEnabled("JailbirdJake");

			GameSaver.Get.RequestSave((int)SaveGameContext.Game_ForeignWorld);
		}
		private void SetSpawnForNextPerson_Foriegn(bool bForCollection=true)
		{
			int iSecondsToNextSpawn;
			if(bForCollection == true)
			{
				iSecondsToNextSpawn = JSONData.Get.Tuning_Game.JailbirdJake.Time_BetweenCollect_Foreign.GetSecondsFromTimeText();
			}
			else
			{
				iSecondsToNextSpawn = JSONData.Get.Tuning_Game.JailbirdJake.Time_BetweenAppearances.GetSecondsFromTimeText();
			}
			GetPersistentData(true).m_iNextTimeToSpawnPerson_Foreign = TimeManager.Get.GetFutureMomentFromNow(iSecondsToNextSpawn);

			m_bCheckForPersonSpawn = FeaturesManager.Get.IsFeatureEnabled("JailbirdJake");

			GameSaver.Get.RequestSave((int)SaveGameContext.Game_ForeignWorld);
		}
		private PersistentData GetPersistentData(bool bAlwaysHomeWorld=false)
		{
			// bAlwaysHomeWorld forces the home record even when in another world.
			if(GameLogic.Get.IsInHomeWorld() == true || bAlwaysHomeWorld == true)
			{
				return m_pData_HomeWorld;
			}
			return m_pData_ForeignWorld;
		}
		private void SpawnPerson()
		{
			// The character is created as a random pedestrian of the JailbirdJake type and then
			// set to wander.
			m_pJailbirdJake = PersonManager.Get.CreateRandomPedestrian(null, PersonType.JailbirdJake) as Person_Game;
			m_pJailbirdJake.WeightedWander();
			// The flag is cleared at once, so only one character spawns until a new spawn moment
			// is scheduled.
			m_bCheckForPersonSpawn = false;

			int iSecondsToDespawn = JSONData.Get.Tuning_Game.JailbirdJake.Time_UntilDisappear.GetSecondsFromTimeText();
			// The removal moment is set only for worlds where the character may appear, matching
			// the checks in Update.
			if(GameLogic.Get.IsInHomeWorld() == true)
			{
				GetPersistentData(true).m_iNextTimeToAutoRemove_Home = TimeManager.Get.GetFutureMomentFromNow(iSecondsToDespawn);
			}
			else if(GameLogic.Get.IsInNPCWorld() == false || JSONData.Get.Tuning_Game.NPCWorld.AllowJailbirdJake == true)
			{
				GetPersistentData(true).m_iNextTimeToAutoRemove_Foreign = TimeManager.Get.GetFutureMomentFromNow(iSecondsToDespawn);
			}

			GameSaver.Get.RequestSave((int)SaveGameContext.Game_ForeignWorld);
		}

		private IEnumerator AnimateOutJailbirdJake()
		{
			// The scale animation runs on the root transform of the 2D person view, and the person
			// is destroyed after the yield completes.
			Transform pRootView = (m_pJailbirdJake.View as PersonView_2D).Visual.GetTransform();
			yield return RALREVAN.TK2D.Utility.RunScalingAnimationCurve(JSONData.Get.Tuning_WB.AI.Time_Scale_PersonBounceOut,
															InspectorTuning.Get.GetCurve("PersonView_BounceOut"), pRootView);
			DestroyPerson();
		}
	}
}
