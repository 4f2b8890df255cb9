/*
 * Routes the game's error, reconnect, reload, update-prompt and app-pause events into coroutines
 * run on RALREVANEngine, with virtual hooks that subclasses can extend. Errors are logged and then
 * lead to a shutdown, reloads shut down and then restart with a reason, and reconnects restart
 * with UserConfirmed. Shutdown stops every tracked coroutine before the splash is destroyed, and a
 * restart re-enables both halves of game saving. Update prompts wait until CanShowPromptForUpdate
 * is set, use up that permission, and pick localized alert text by context.
 */
using System.Collections;
using System.Collections.Generic;
using RALREVAN.Util;
using UnityEngine;
using System.Linq;

namespace RALREVAN
{

	public class GameLogic : GameComponent
	{
		/// <summary>
		/// Singleton slot: each constructor overwrites it, so Get returns the most recently
		/// constructed instance.
		/// </summary>
		private static GameLogic 	            s_instance 					= null;

		public enum RestartReason
		{
			NotApplicable = 0,
			SuspendThenResume = 1,
			BackgroundReconnect = 2,
			UserConfirmed = 3,
		}

		public enum PromptForUpdateContext
		{
			ServerForced_Soft = 0,
			ServerForced_Hard = 1,
			NoGoingBack_SamePlatform = 2,
			NoGoingBack_CrossPlatform = 3,
		}

		protected RunLoop m_pWorkerThread;
		protected bool m_bInitializing = true;				
		
		private int m_iMomentLostFocus = 0;			
		public int MomentLostFocus { get { return m_iMomentLostFocus; } set { m_iMomentLostFocus = value; } }		

		private bool m_bForceReload = false;			
		public bool ForceReload { get { return m_bForceReload; } set { m_bForceReload = value; } }		

		public GameLogic()
		{
			s_instance = this;
		}

		public static GameLogic Get { get { return s_instance; } }
		/// <summary>
		/// Clears the slot only while it still points at this object, so finalizing an older
		/// instance leaves a newer one reachable through Get.
		/// </summary>
		~GameLogic() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

		public bool IsInitializing { get { return m_bInitializing; } }	

		private bool? m_bIsLowEndDevice;


		/// <summary>
		/// Checks the screen keys once and caches the answer in m_bIsLowEndDevice; later calls
		/// return the cached value even if the keys change.
		/// </summary>
		public bool IsLowEndDevice() {
			if (m_bIsLowEndDevice == null) {
				m_bIsLowEndDevice = RALREVAN.Util.Screen.ScreenKeys.Contains("LowEnd");
			}
			return (bool) m_bIsLowEndDevice;
		}			

		public void HandleError(string strError)	
		{
			RALREVANEngine.Get.StartCoroutine(HandleErrorImpl(strError));
		}

		public void HandleReconnect()			
		{
			RALREVANEngine.Get.StartCoroutine(Get.HandleReconnectImpl());
		}

		public void HandleReload(GameLogic.RestartReason eRestartReason)
		{
			RALREVANEngine.Get.StartCoroutine(HandleReloadImpl(eRestartReason));
		}

		protected virtual IEnumerator HandleErrorImpl(string strError)
		{
			Debug.LogError("Error : " + strError);

			yield return RALREVANEngine.Get.StartCoroutine(HandleShutdown());
		}

		protected virtual IEnumerator HandleShutdown()
		{
			RALREVANEngine.Get.StopAllTrackedCoroutines();

		    SplashIntro.Get.Destroy(  );

			yield break;
		}

		protected virtual IEnumerator HandleReconnectImpl()
		{
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
				HandleRestart(GameLogic.RestartReason.UserConfirmed)));		
		}

		protected virtual IEnumerator HandleRestart(GameLogic.RestartReason eRestartReason)
		{
			// Re-enables both save requests and their execution as the restart step, so an
			// override that does not call this base method skips it.
			GameSaver.Get.EnableSave_Requests();
			GameSaver.Get.EnableSave_Execution();

			yield break;
		}


		protected virtual void OnRequiredUpdate(GameLogic.PromptForUpdateContext ePromptForUpdateContext)
		{
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_PromptForUpdate(ePromptForUpdateContext)));
		}

		protected virtual void OnOptionalUpdate()
		{
			// Optional updates always use the soft context, which is the only context subject to
			// the time throttle in Handle_PromptForUpdate.
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_PromptForUpdate(GameLogic.PromptForUpdateContext.ServerForced_Soft)));
		}

		private bool m_bCanShowPromptForUpdate;
		public bool CanShowPromptForUpdate { set { m_bCanShowPromptForUpdate = value; } }
		protected virtual void ShowAlertWithTitleMessageAndButtons(string strTitle , string strMessage , params string[] ary_strButtons){}

		protected virtual void SetAlertButtonClickedEvent(){}
		protected virtual IEnumerator Handle_PromptForUpdate(GameLogic.PromptForUpdateContext ePromptForUpdateContext)
		{            
			// Polls once per frame until something sets CanShowPromptForUpdate; outside code can
			// only write the flag, so this coroutine is its only reader.
			while(!m_bCanShowPromptForUpdate)
			{
				yield return CoroutineCaches.NextFrame;
			}
            
			// After permission arrives it waits two more frames, then clears the flag, so one
			// permission lets one prompt through and a later prompt waits for the flag to be set
			// again.
			yield return CoroutineCaches.NextFrame;
			yield return CoroutineCaches.NextFrame;
			m_bCanShowPromptForUpdate = false;

			SetAlertButtonClickedEvent();
			
			JSON_Tuning_Base.JSON_PromptForUpdate pJsonData = JSONData.Get.Tuning_Base.PromptForUpdate;

			// Soft prompts are throttled. A stored moment of 0 means the player was never
			// prompted, so the alert shows; otherwise it shows only once the parsed interval has
			// passed. For example, with an interval of 86400 seconds and 3600 seconds elapsed, the
			// coroutine exits without an alert.
			if(ePromptForUpdateContext == GameLogic.PromptForUpdateContext.ServerForced_Soft)
			{
                int iMomentLastPrompted = PersistentDataManager.Get.Data.MomentLastPromptedForOptionalUpdate;
				int iTimeToHandlePrompt = RALREVAN.Util.Text.GetSecondsFromTimeText(pJsonData.Time_BetweenPromptsForOptionalUpdate, RALREVAN.Util.Text.TimeFormat.D_H_M_S);

                if(iMomentLastPrompted != 0 
                && TimeManager.Get.GetTimeSinceMoment(iMomentLastPrompted) < iTimeToHandlePrompt)
                {
                    yield break;
                }
                
                // The moment is recorded and saved at once, before the alert is shown, so the
                // throttle counts from the showing whatever the player answers.
                PersistentDataManager.Get.Data.MomentLastPromptedForOptionalUpdate = TimeManager.Get.GetCurrentMoment();
                PersistentDataManager.Get.ForceImmediateSave();

				ShowAlertWithTitleMessageAndButtons(
					pJsonData.TextKey_Optional_Title.LocalizeKey(),
					pJsonData.TextKey_Optional_Message.LocalizeKey(),
					pJsonData.TextKey_Optional_CancelButton.LocalizeKey(),
					pJsonData.TextKey_Optional_UpdateButton.LocalizeKey());
			}
			else
			{
				// Forced prompts stop the splash from being tapped past while the alert is up;
				// these alerts carry only an update button, unlike the soft prompt's cancel and
				// update pair.
				if (SplashIntro.Get.IsShowing())
					SplashIntro.Get.DisallowTapToContinue();
				
				switch(ePromptForUpdateContext)
				{
					case GameLogic.PromptForUpdateContext.ServerForced_Hard:
					{
						ShowAlertWithTitleMessageAndButtons(
							pJsonData.TextKey_Required_Title.LocalizeKey(),
							pJsonData.TextKey_Required_Message.LocalizeKey(),
							pJsonData.TextKey_Required_UpdateButton.LocalizeKey());
					} break;

					case GameLogic.PromptForUpdateContext.NoGoingBack_SamePlatform:
					{
						ShowAlertWithTitleMessageAndButtons(
							pJsonData.TextKey_NoGoingBack_SamePlatform_Title.LocalizeKey(),
							pJsonData.TextKey_NoGoingBack_SamePlatform_Message.LocalizeKey(),
							pJsonData.TextKey_NoGoingBack_SamePlatform_UpdateButton.LocalizeKey());
					} break;

					case GameLogic.PromptForUpdateContext.NoGoingBack_CrossPlatform:
					{
						ShowAlertWithTitleMessageAndButtons(
							pJsonData.TextKey_NoGoingBack_CrossPlatform_Title.LocalizeKey(),
							pJsonData.TextKey_NoGoingBack_CrossPlatform_Message.LocalizeKey(),
							pJsonData.TextKey_NoGoingBack_CrossPlatform_UpdateButton.LocalizeKey());
					} break;
				}
			}

		}


		/// <summary>
		/// The player's pause suspends the game's components, and its end resumes them.
		/// </summary>
		protected virtual void HandlePause(bool bPaused)
		{
			if (bPaused)
				RALREVANEngine.Get.OnApplicationSuspend();
			else
				RALREVANEngine.Get.OnApplicationResume();
		}		
		
		protected virtual void HandleFocus(bool bFocused)
		{
			// Losing focus pauses the time and connection managers, and the inverted flag turns
			// focused into unpaused.
			TimeManager.Get.HandlePause(!bFocused);
			ConnectionManager.Get.HandlePause(!bFocused);
		}		

		public override void OnApplicationPause(bool bPaused) 
		{
			// Focus handling runs before the engine suspend or resume, so time and connection are
			// paused first on pause and unpaused first on resume.
			HandleFocus(!bPaused);
			HandlePause(bPaused);
		}

		private IEnumerator HandleReloadImpl(GameLogic.RestartReason eRestartReason)
		{
			// Shutdown stops all tracked coroutines, so the restart is tracked only after shutdown
			// finishes and that stop does not cut it off.
			yield return RALREVANEngine.Get.StartCoroutine(HandleShutdown());		
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
				HandleRestart(eRestartReason)));				
		}
	}
}
