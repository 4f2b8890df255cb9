using RALREVAN;
using Google.Protobuf;
using System.Collections;
using UnityEngine;

namespace Dalvatia
{
	/// <summary>
	/// Manages the cumulative free parking rewards tracking.
	/// </summary>
	public abstract class CumulativeFreeParkingManager : GameComponent
	{
		/// <summary>
		/// Singleton Functions
		/// </summary>
		private static CumulativeFreeParkingManager s_instance;

		/// <summary>
		/// Holds the most recently constructed instance. It is cleared only by the finalizer.
		/// </summary>
		public static CumulativeFreeParkingManager Get
		{
			get { return s_instance; }
		}

		public CumulativeFreeParkingManager()
		{
			s_instance = this;
		}

		static CumulativeFreeParkingManager() { }

		~CumulativeFreeParkingManager()
		{
			if (ReferenceEquals(s_instance, this))
			{
				s_instance = null;
			}
		}

		/// <summary>
		/// Which day we last player:
		///		-1 == has not played yet
		///		otherwise normal day ticks.
		/// </summary>
		private int m_iLastPlayedDayIndex = -1;

		/// <summary>
		/// The number of consecutive days played.
		/// </summary>
		private int m_iNumConsecutiveDays;

		/// <summary>
		/// Time accumulated before the display is allowed to show.
		/// </summary>
		private float m_fTimeDisplayAllowed;

		/// <summary>
		/// The current cumulative amount of bonus this player has.
		/// </summary>
		private ResourceCollection m_pCumulativeAmount = new ResourceCollection();

		/// <summary>
		/// Stores the very previous count.  When the show also shows the now missed days it uses the pending
		/// count.  User can cancel and then save their streak which saves it all where if they cancel count goes back.
		/// </summary>
		private int m_iPreviousConsecutiveDays = -1;
		/// <summary>
		/// A value of -1 means no missed-day decision is pending. While it is set, Update skips all
		/// day checks.
		/// </summary>
		private int	m_iPendingCurrentLocalDayIndex = -1;

		protected abstract void RequestSave();

		// Public Functions
		public void WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			// Streak data is never written in volatile mode.
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			// Create the message.
			CumulativeFreeParkingManager_MonopolyData pData = new CumulativeFreeParkingManager_MonopolyData();

			// Load the data.
			pData.LastPlayedDayIndex = m_iLastPlayedDayIndex;
			pData.NumConsecutiveDays = m_iNumConsecutiveDays;
			pData.CumulativeAmount = m_pCumulativeAmount.WriteData(iMode);

			// Save it.
			WriteDataToContext(pMessage, pData.ToByteString());
		}

		public void ReadFromRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			// Create the message.
			CumulativeFreeParkingManager_MonopolyData pData = new CumulativeFreeParkingManager_MonopolyData();

			// Read the stuff from the context.
			pData.MergeFrom(ReadDataFromContext(pMessage));

			// Load the data.
			m_iLastPlayedDayIndex = pData.LastPlayedDayIndex;
			m_iNumConsecutiveDays = pData.NumConsecutiveDays;
			m_pCumulativeAmount = new ResourceCollection(iMode, pData.CumulativeAmount);
		}

		public void Shutdown()
		{
			// Clear out the pending data.
			m_iPreviousConsecutiveDays = -1;
			m_iPendingCurrentLocalDayIndex = -1;
			m_fTimeDisplayAllowed = 0.0f;
		}

		public void AddToCumulativeAmount(ResourceCollection pAmount)
		{
			m_pCumulativeAmount.AddResourceCollection(pAmount);
			RequestSave();
		}

		public ResourceCollection GetCumulativeAmount()
		{
			return m_pCumulativeAmount;
		}

		public void ClearCumulativeAmount()
		{
			m_pCumulativeAmount = new ResourceCollection();
			RequestSave();
		}

		public void SaveConsecutiveStreak()
		{
			// They paid for the days.
			m_iNumConsecutiveDays = m_iPreviousConsecutiveDays + 1;
			m_iPreviousConsecutiveDays = -1;
			m_iLastPlayedDayIndex = m_iPendingCurrentLocalDayIndex;
			m_iPendingCurrentLocalDayIndex = -1;

			// Get the reward.
			ResourceCollection pDayReward = GetConsecutiveDayReward(m_iNumConsecutiveDays);

			// Add it.
			Get.AddToCumulativeAmount(pDayReward);

			// Continue the presentation.
			Menu_FreeParkingPurse.Get.ContinuePresentation();

			// Request a save.
			RequestSave();
		}

		public void ResetStreak()
		{
			// Reset the count.
			m_iNumConsecutiveDays = 1;
			m_iPreviousConsecutiveDays = -1;
			m_iLastPlayedDayIndex = m_iPendingCurrentLocalDayIndex;
			m_iPendingCurrentLocalDayIndex = -1;

			// Determine the amount we get for today.
			ResourceCollection pDayReward = GetConsecutiveDayReward(m_iNumConsecutiveDays);

			// Report needing to reset the display.
			Menu_FreeParkingPurse.Get.ResetDisplay(pDayReward, m_iNumConsecutiveDays);

			// Add it.
			Get.AddToCumulativeAmount(pDayReward);

			// Continue the presentation.
			Menu_FreeParkingPurse.Get.ContinuePresentation();

			// Request a save.
			RequestSave();
		}

		/// <summary>
		/// Quick check to make sure we aren't showing the free parking purse UI, and that
		/// we don't need to show it.
		/// </summary>
		public bool IsShowingOrWaitingToShow()
		{
			if (Menu_FreeParkingPurse.Get.Showing)
			{
				return true;
			}

			// First make sure we are allowed to query for a new day.
			if (!CanQueryNewDay())
			{
				return false;
			}

			// Don't do anything if we haven't played yet.
			if (m_iLastPlayedDayIndex == -1)
			{
				return false;
			}

			// Now check if past last played.
			int iCurrentDay = TimeManager.Get.GetCurrentLocalDayIndex();
			if (iCurrentDay > m_iLastPlayedDayIndex)
			{
				return true;
			}

			return false;
		}
		
		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);

			if (GameLogic.Get.IsInitializing)
			{
				// Pre-loading 3.0 during initialization lets the first eligible day show without a
				// further wait, because the threshold below is also 3.0.
				m_fTimeDisplayAllowed = 3.0f;
			}
			else
			{
				// If we have no pending day and then check to display.
				if (m_iPendingCurrentLocalDayIndex == -1)
				{
					if (!CanQueryNewDay())
					{
						return;
					}

					int iCurrentDay = TimeManager.Get.GetCurrentLocalDayIndex();
					if (m_iLastPlayedDayIndex == -1)
					{
						// Just fill it in if nothing set.
						m_iLastPlayedDayIndex = iCurrentDay;

						// The first play only records today's day index. No reward is given and no
						// display is shown.
						RequestSave();
					}
					else if (iCurrentDay > m_iLastPlayedDayIndex && CanShowDisplay())
					{
						// We are showing the the time in the cloud is greater than the last time the player played --
						// this means we don't show this if we are starting on day "0" for the first time.
						// Increase the delay if needed to wait for things to settle.
						m_fTimeDisplayAllowed += fDeltaTime;
						// The display waits until 3 seconds of eligible frames have built up.
						if (m_fTimeDisplayAllowed >= 3.0f)
						{
							// Check if it is the simple continuing day.
							if (iCurrentDay == m_iLastPlayedDayIndex + 1)
							{
								// Properly update the count.
								m_iLastPlayedDayIndex = iCurrentDay;
								m_iNumConsecutiveDays++;

								// Get the reward.
								ResourceCollection pDayReward = GetConsecutiveDayReward(m_iNumConsecutiveDays);

								// Display it.
								Menu_FreeParkingPurse.Get.Create(pDayReward, Menu_FreeParkingPurse.Mode.Donation_Daily, m_iNumConsecutiveDays);

								// Add it.
								Get.AddToCumulativeAmount(pDayReward);

								RequestSave();
							}
							else
							{
								// They missed a day.  Determine if they have a streak already.  This would be 0 for any start.
								int iNumDaysSinceLastCollection = iCurrentDay - m_iLastPlayedDayIndex;
								// With no current streak, a gap just starts a new streak at day 1
								// and no save offer is made.
								if (m_iNumConsecutiveDays == 0)
								{
									// Get the reward.
									m_iLastPlayedDayIndex = iCurrentDay;
									m_iNumConsecutiveDays = 1;
									ResourceCollection pDayReward = GetConsecutiveDayReward(m_iNumConsecutiveDays);

									// Display it.
									Menu_FreeParkingPurse.Get.Create(pDayReward, Menu_FreeParkingPurse.Mode.Donation_Daily, m_iNumConsecutiveDays);

									// Add it.
									Get.AddToCumulativeAmount(pDayReward);

									RequestSave();
								}
								else
								{
									// Store the details of the day but not the count yet.  We will do this if they find the amount.
									m_iPendingCurrentLocalDayIndex = iCurrentDay;

									// Store the previous count though, as we are going to lose consecutive days if they muck it up.
									m_iPreviousConsecutiveDays = m_iNumConsecutiveDays;

									// Store the, "potentially" lost reward for the days they missed, as if they pay, we want to display it.
									ResourceCollection pLostReward = GetSaveYourStreakCost(iNumDaysSinceLastCollection);

									// Short delay for visuals.
									RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ShowSaveYourStreak(pLostReward, m_iNumConsecutiveDays), string.Empty));

									// Display the current fake day.  Increase by 1 as we want to show the next day count.
									ResourceCollection pDayReward = GetConsecutiveDayReward(m_iNumConsecutiveDays + 1);
									// The final true flags this display as a preview of the next
									// day, not a confirmed reward.
									Menu_FreeParkingPurse.Get.Create(pDayReward, Menu_FreeParkingPurse.Mode.Donation_Daily, m_iNumConsecutiveDays + 1, true);
								}
							}
						}
					}
					else
					{
						// Ensure we wait to ensure data is setup, possibly logging in for the first time.
						m_fTimeDisplayAllowed = 0.0f;
					}
				}
			}
		}

		// Protected Functions.
		protected virtual bool CanQueryNewDay()
		{
			// The base class always returns false, so Update does nothing until a subclass
			// overrides this.
			return false;
		}

		protected abstract bool CanShowDisplay();

		protected virtual ResourceCollection GetSaveYourStreakCost(int iNumDaysSinceLastCollection)
		{
			return null;
		}

		protected virtual ResourceCollection GetConsecutiveDayReward(int iNumConsecutiveDays)
		{
			return null;
		}

		protected abstract ByteString ReadDataFromContext(IMessage pMessage);

		protected abstract void WriteDataToContext(IMessage pMessage, ByteString pBytes);

		// Private Functions
		private IEnumerator Handle_ShowSaveYourStreak(ResourceCollection pCost, int iNumConsecutiveDays)
		{
			yield return new WaitForSeconds(JSONData.Get.Menus.SaveYourStreak.Time_OpenDelay);

			Menu_SaveYourStreak.Get.Create(pCost, iNumConsecutiveDays);
		}
	}
}
