/*
 * Tracks how many rewarded ads the player can still watch and when that allowance refills, and
 * hands out a reward each time an ad is claimed. Claiming the first ad from a full allowance
 * starts a refill timer. Once enabled, Update restores the full count when that moment passes,
 * saves, and preloads the next ad. In the home world, the theater landmark switches between two
 * building levels to show whether an ad can be watched; this happens after each claim and each
 * preload. The count and the refill moment are written to and read from the game context message
 * in every mode except lean.
 */
using System;

using Google.Protobuf;

using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;

namespace Game
{
	public class IncentivizedAdsManager : GameComponent
	{
		/// <summary>
		/// The constructor sets this, and the finalizer clears it only if it still points at the
		/// instance being finalized, so collecting an older instance does not wipe out a newer one.
		/// </summary>
		private static IncentivizedAdsManager s_instance;
		private short m_iNumberOfAdsRemaining;
		/// <summary>
		/// Zero means no refill is pending; any other value is a TimeManager moment at which Update
		/// resets the count to the tuning maximum.
		/// </summary>
		private int m_iMomentNextAdBecomesAvailable;
		private bool m_bUpdateEnabled;

		public IncentivizedAdsManager()
		{
			s_instance = this;
		}

		public static IncentivizedAdsManager Get
		{
			get
			{
				return s_instance;
			}
		}

		~IncentivizedAdsManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public bool FirstAdOfDay
		{
			get
			{
				// True only while no ad has been claimed since the last refill or new game,
				// because the count starts at this same maximum and refills to it.
				if(m_iNumberOfAdsRemaining == RALREVAN.JSONData.Get.Tuning_Base.Ads.MaxAdsAllowed)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public enum AdAvailabilityState
		{
			NoAdsRemaining,
			AdIsNotLoaded,
			AdIsReady
		}
		public AdAvailabilityState AdIsAvailable()
		{
			// The allowance is checked before load state, so a player with no ads left gets
			// NoAdsRemaining even when an ad is loaded.
			if(m_iNumberOfAdsRemaining <= 0)
			{
				return AdAvailabilityState.NoAdsRemaining;
			}
			else if(AdsManager.Get.AdIsAvailable == false)
			{
				return AdAvailabilityState.AdIsNotLoaded;
			}
			else
			{
				return AdAvailabilityState.AdIsReady;
			}
		}

		public void WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			// Lean restore codes carry no ad state, so the fields keep whatever values they
			// already had.
			if(iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			IncentivizedAdsManager_GameData pData = new IncentivizedAdsManager_GameData();
			pData.NumberOfAdsRemaining = m_iNumberOfAdsRemaining;
			pData.MomentNextAdBecomesAvailable = m_iMomentNextAdBecomesAvailable;

			// The message must be a GameContextData; any other type makes the cast yield null and
			// the next line throw.
			GameContextData pContextData = pMessage as GameContextData;
			pContextData.IncentivizedAdsManagerData = pData.ToByteString();
		}
		public void ReadFromRestoreCode(IMessage pMessage, int iMode)
		{
			if(iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			GameContextData pContextData = pMessage as GameContextData;

			IncentivizedAdsManager_GameData pData = new IncentivizedAdsManager_GameData();
			pData.MergeFrom(pContextData.IncentivizedAdsManagerData);
			// The restored value is narrowed back to the short field.
			m_iNumberOfAdsRemaining = (short)pData.NumberOfAdsRemaining;
			m_iMomentNextAdBecomesAvailable = pData.MomentNextAdBecomesAvailable;

			LocalNotification_AdIsReady();
		}

		public void InitializeForNewGame()
		{
			m_iNumberOfAdsRemaining = RALREVAN.JSONData.Get.Tuning_Base.Ads.MaxAdsAllowed;
			// Zero leaves no refill pending until the first ad is claimed.
			m_iMomentNextAdBecomesAvailable = 0;
		}

		public void PreloadAd(AdsManager.PreloadComplete preloadCallback = null)
		{
			// When the preload finishes, the theater is refreshed whatever the result, and only
			// then does the caller's optional callback receive the availability flag.
			AdsManager.Get.PreloadAd((bool bAdIsAvailable) =>
			                         {
			                         	UpdateTheater();
			                         	if(preloadCallback != null)
			                         	{
			                         		preloadCallback(bAdIsAvailable);
			                         	}
			                         });
		}
		public override void Update(float fDeltaTime)
		{
			// The zero check keeps Update from refilling when no timer has been started.
			if(m_bUpdateEnabled == true &&
				m_iMomentNextAdBecomesAvailable != 0 &&
				TimeManager.Get.HasMomentBeenReached(m_iMomentNextAdBecomesAvailable) == true)
			{
				m_iNumberOfAdsRemaining = RALREVAN.JSONData.Get.Tuning_Base.Ads.MaxAdsAllowed;
				// Resetting to zero stops this branch from firing again on later frames until a
				// new claim starts another timer.
				m_iMomentNextAdBecomesAvailable = 0;

				Save();

				PreloadAd();
			}
		}
		public void EnableUpdate()
		{
			m_bUpdateEnabled = true;
		}
		public void DisableUpdate()
		{
			m_bUpdateEnabled = false;
		}

		public ResourceCollection GetReward(int iNumRandomRewards, params ResourceCollection[] ary_pFixedRewards)
		{
			// The index spans the fixed rewards followed by iNumRandomRewards extra slots. For
			// example, two fixed rewards and one random slot give the range 0 to 2: drawing 2
			// generates a random reward, while 0 or 1 returns that fixed reward.
			int iRewardIndex = RALREVAN.Util.Math.GetRandomValueInRange(0, ary_pFixedRewards.Length + iNumRandomRewards - 1);
			ResourceCollection pReward = iRewardIndex >= ary_pFixedRewards.Length ? GenerateRandomReward() : ary_pFixedRewards[iRewardIndex];
			// This is checked before the decrement, so only the first claim from a full allowance
			// sets the refill moment; later claims do not push it back.
			if(FirstAdOfDay == true)
			{
				m_iMomentNextAdBecomesAvailable = TimeManager.Get.GetFutureMomentFromNow(RALREVAN.JSONData.Get.Tuning_Base.Ads.AdRespawnDelay);
			}
			m_iNumberOfAdsRemaining--;

			LocalNotification_AdIsReady();

			UpdateTheater();
			Save();

			return pReward;
		}
		public ResourceCollection GenerateFixedReward()
		{
			return EconomyManager.Get.GetResourceCollection("IncentivedAdReward_Fixed");
		}
		public ResourceCollection GenerateRandomReward()
		{
			return EconomyManager.Get.GetResourceCollection("IncentivedAdReward_Random");
		}

		private void UpdateTheater()
		{
			// Nothing changes outside the home world, or when the theater is missing, not
			// restored, or in the middle of a view transition.
			if(GameLogic.Get.IsInHomeWorld() == true)
			{
				BuildingObject pBuilding = WorldObjectOrganizer.Get.GetLandmarkBuilding("Theater");
				if(pBuilding == null || pBuilding.IsRestored() == false || pBuilding.IsTransitioningView == true)
				{
					return;
				}

				bool bWatchAdBuildingShouldBePopulated = m_iNumberOfAdsRemaining > 0 && AdsManager.Get.AdIsAvailable == true;
				// Level 3 shows the theater with an ad to watch and level 2 shows it without one;
				// the level is switched only when it differs from the wanted one.
				if(bWatchAdBuildingShouldBePopulated == true && pBuilding.Level != 3)
				{
					// The render layer is pushed for the switch and popped straight after, so the
					// stack stays balanced.
					MTLTK2D.Get.PushRenderLayer(8);
					pBuilding.SwitchToLevelInstantly(3);
					MTLTK2D.Get.PopRenderLayer();
				}
				else if(bWatchAdBuildingShouldBePopulated == false && pBuilding.Level != 2)
				{
					MTLTK2D.Get.PushRenderLayer(8);
					pBuilding.SwitchToLevelInstantly(2);
					MTLTK2D.Get.PopRenderLayer();
				}
			}
		}
		private void Save()
		{
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}
		private void LocalNotification_AdIsReady()
		{
		}
	}
}
