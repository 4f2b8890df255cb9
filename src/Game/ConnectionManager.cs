/*
 * Holds back the base class's reload-on-regain-focus until help, purchase, ad, app rating and
 * social login activity has finished. Unless GameLogic forces a reload, the checks run in order.
 * The help menu only postpones the reload. A purchase, ad, rating prompt or login that was in
 * progress when checked cancels it by ending the coroutine before the base reload runs.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using System.Collections;
using UnityEngine;

namespace Game
{
	public class ConnectionManager : RALREVAN.ConnectionManager
	{
		private static ConnectionManager s_instance;

		public static ConnectionManager Get
		{
			get
			{
				return ConnectionManager.s_instance;
			}
		}

		public ConnectionManager()
		{
			ConnectionManager.s_instance = this;
		}

		~ConnectionManager()
		{
			if (ReferenceEquals(ConnectionManager.s_instance, this)) ConnectionManager.s_instance = null;
		}

		protected override IEnumerator ReloadOnRegainFocusAsNecessary()
		{
			if (!GameLogic.Get.ForceReload)
			{
				if (Menu_Help.Get != null)
				{
					// The busy state is captured before waiting, so the half-second pause is added
					// only when the help menu actually delayed the reload.
					bool bWasBusy = Menu_Help.Get.IsBusy_PostponeReload();
					while (Menu_Help.Get.IsBusy_PostponeReload())
					{
						yield return CoroutineCaches.NextFrame;
					}
					if (bWasBusy)
					{
						yield return new WaitForSeconds(0.5f);
					}
				}
				if (MTXManager.Get != null)
				{
					bool bWasHandlingATransaction = MTXManager.Get.IsHandlingATransaction();
					while (MTXManager.Get.IsHandlingATransaction())
					{
						yield return CoroutineCaches.NextFrame;
					}
					if (bWasHandlingATransaction)
					{
						yield break;
					}
				}
				if (Menu_IncentivizedAds.Get != null)
				{
					bool bWasAdPlaying = Menu_IncentivizedAds.Get.AdIsPlaying;
					while (Menu_IncentivizedAds.Get.AdIsPlaying)
					{
						yield return CoroutineCaches.NextFrame;
					}
					if (bWasAdPlaying)
					{
						yield break;
					}
				}
				if (RatingsPromptManager.Get != null)
				{
					bool bReviewingApp = RatingsPromptManager.Get.WaitingForRatingReturn;
					while (RatingsPromptManager.Get.WaitingForRatingReturn)
					{
						yield return CoroutineCaches.NextFrame;
					}
					if (bReviewingApp)
					{
						yield break;
					}
				}
				if (SocialServiceManager.Get != null)
				{
					bool bLoggingIn = SocialServiceManager.Get.IsLoginInProcess;
					while (SocialServiceManager.Get.IsLoginInProcess)
					{
						yield return CoroutineCaches.NextFrame;
					}
					if (bLoggingIn)
					{
						yield break;
					}
				}
			}
			// Reached at once when ForceReload is set, skipping every check above.
			yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(base.ReloadOnRegainFocusAsNecessary(), string.Empty));
			yield break;
		}
	}
}
