/*
 * Shows an Android rate-this-app alert and remembers the player's answer across saves.
 * ShowRatingsPrompt returns false once the player has agreed to review; otherwise it shows the
 * alert and subscribes to the button event. The button handler records the answer, logs it to
 * analytics, opens the Play Store review page on agreement, requests a save and then unsubscribes.
 * Both flags go into the game context restore data in every mode except lean.
 * WaitingForRatingReturn stays true while the player is away at the store and is cleared when
 * focus returns.
 */
using RALREVAN;
using UnityEngine;
using Google.Protobuf;

namespace Game
{
	public class RatingsPromptManager : GameComponent
	{
		//------------------------------------------------------------------------------------------------------------
		#region Member Data

		private static RatingsPromptManager s_instance;

		/// <summary>
		/// Set once the player answers; it is what lets OnApplicationFocus clear the waiting flag.
		/// </summary>
		private bool m_bAskedForRating;
		/// <summary>
		/// True from showing the alert until the player declines or the app regains focus after an
		/// answer.
		/// </summary>
		private bool m_bWaitingForRatingReturn;
		
		/// <summary>
		/// Set only by agreeing; declining resets it to false, so the prompt may be shown again
		/// later.
		/// </summary>
		private bool m_bDisallowRatingPrompt;

		#endregion

		//------------------------------------------------------------------------------------------------------------
		#region De/Constructors

		public RatingsPromptManager() : base()
		{
			s_instance = this;
		}

		///--------------------------------------------------------------------------------------------
		~RatingsPromptManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		///--------------------------------------------------------------------------------------------
		public static RatingsPromptManager Get { get { return s_instance; } }

		#endregion
		
		//------------------------------------------------------------------------------------------------------------
		#region Properties

		public bool WaitingForRatingReturn { get { return m_bWaitingForRatingReturn; } }
		
		#endregion
		
		//------------------------------------------------------------------------------------------------------------
		#region Methods

		public void WriteToRestoreCode( Google.Protobuf.IMessage pMessage, int iMode )
		{
			// Lean mode writes no ratings data at all.
			if (iMode == (int)RestoreCodeMode.Lean)
				return;
			
			// A message that is not a GameContextData gives null here, and the assignment below
			// then throws NullReferenceException.
			GameContextData pGameContext = pMessage as GameContextData;
			RatingsPromptManagerData pData = new RatingsPromptManagerData();

			pData.AskedForRating = m_bAskedForRating;
			pData.DisallowRatingPrompt = m_bDisallowRatingPrompt;

			// Stored as bytes on the context and parsed back with MergeFrom in
			// ReadFromRestoreCode.
			pGameContext.RatingsPromptManagerData = pData.ToByteString();
		}
		
		public void ReadFromRestoreCode( Google.Protobuf.IMessage pMessage, int iMode )
		{
			if (iMode == (int)RestoreCodeMode.Lean)
				return;
			
			GameContextData pGameContext = pMessage as GameContextData;
			RatingsPromptManagerData pData = new RatingsPromptManagerData();

			// Fields missing from the stored bytes keep the protobuf default of false.
			pData.MergeFrom(pGameContext.RatingsPromptManagerData);

			m_bAskedForRating = pData.AskedForRating;
			m_bDisallowRatingPrompt = pData.DisallowRatingPrompt;
		}

		public bool ShowRatingsPrompt(bool bFinalPrompt)
		{
			//Oh right; no one likes ratings prompts - stop/continue option
			if (m_bDisallowRatingPrompt)
				return false;

			// Returns true whenever the alert was shown, not whether the player went on to review.
			ShowMessage(bFinalPrompt);
			return true;
		}

		public override void OnApplicationFocus(bool bFocused)
		{
			//We're returning from Google Play and we've already seen the rating message, so stop waiting for a return
			if (bFocused && m_bAskedForRating)
				m_bWaitingForRatingReturn = false;
		}
		#endregion
		
		//------------------------------------------------------------------------------------------------------------
		#region Private Methods

		private void ShowMessage(bool bFinalPrompt)
		{
			m_bWaitingForRatingReturn = false;

			RALREVAN.JSON_Tuning_Base.JSON_RatingsPrompt tRatingPrompt = RALREVAN.JSONData.Get.Tuning_Base.RatingsPrompt;

			Prime31.EtceteraAndroid.showAlert(tRatingPrompt.TextKey_Title.LocalizeKey(), tRatingPrompt.TextKey_Message_Android.LocalizeKey(), 
			                                  tRatingPrompt.TextKey_ButtonAgree.LocalizeKey(), tRatingPrompt.TextKey_ButtonDecline.LocalizeKey());

			Prime31.EtceteraAndroidManager.alertButtonClickedEvent += OnClick_Android_PromptButton;
			
			// The flag is set last, after the alert is shown and the handler subscribed.
			m_bWaitingForRatingReturn = true;
		}
		
		private void OnClick_Android_PromptButton(string strButton)
		{
			RALREVAN.JSON_Tuning_Base.JSON_RatingsPrompt tRatingPrompt = RALREVAN.JSONData.Get.Tuning_Base.RatingsPrompt;

			// The button is identified by comparing its returned title with the localized agree
			// text, so both sides must use the same localization.
			if (strButton == tRatingPrompt.TextKey_ButtonAgree.LocalizeKey())
			{
				m_bDisallowRatingPrompt = true;
				LogEvent_RatingPrompt("Reviewed");

				Prime31.EtceteraAndroid.openReviewPageInPlayStore(false);
			}
			else
			{
				m_bDisallowRatingPrompt = false;
				LogEvent_RatingPrompt("Not Reviewed");
				
				// A decline clears waiting at once, because the player is not leaving for the
				// store.
				m_bWaitingForRatingReturn = false;
			}

			m_bAskedForRating = true;
			// Saving here keeps the answer even if the player leaves the app for the Play Store.
			RequestSave();
			
			// Unsubscribing keeps later alerts from reaching this handler.
			Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= OnClick_Android_PromptButton;
		}
		
		private void RequestSave()
		{
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}

		private void LogEvent_RatingPrompt(string strStatus)
		{
			AnalyticsManager.Rating_Prompt pAnalyticsData = new AnalyticsManager.Rating_Prompt();
			pAnalyticsData.Response = strStatus;
			
			AnalyticsManager.Get.LogEvent_RatingPrompt(pAnalyticsData);
		}
		#endregion

	} //class RatingsPromptManager
} //namespace Game
