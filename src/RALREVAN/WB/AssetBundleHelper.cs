namespace RALREVAN.WB
{
	using RALREVAN.TK2D;
	using System.Collections;
	using UnityEngine;

	/// <summary>
	/// Maps asset-bundle loading events onto splash-screen progress.
	/// </summary>
	public class AssetBundleHelper : RALREVAN.TK2D.AssetBundleHelper
	{
		// This is the pubilc accessor for the singleton
		public static new AssetBundleHelper Get { get { return s_instance; } }
		
		// make sure static cannot be called directly
		static AssetBundleHelper() { }
		
		~AssetBundleHelper()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		// Construction / Destruction
		public AssetBundleHelper()
		{
			s_instance = this;
		}
		
		#region Optional Methods
		// AssetBundle Callbacks.
		override public void HandleStartedLoadingFromCache()
		{
			// Loading from cache shows the progress bar without download mode, then goes straight
			// to the load milestone.
			RALREVAN.TK2D.SplashIntro.Get.BeginShowingProgressBar(false);
			SplashIntro.Get.StartingLoadingMilestone("MTLTK2D Load");
		}

		/// <summary>
		/// Guards against a missing download-complete event so the splash screen is not left
		/// waiting.
		/// </summary>
		override public void HandleFinishedLoadingFromCache()
		{
			// This shouldn't need to happen, but just in case the asset bundler doesn't fire a download complete enough
			RALREVAN.TK2D.SplashIntro.Get.Notify_DownloadFinishedOrSkipped();
		}

		override public void HandleStartedDownloading()
		{
			RALREVAN.TK2D.SplashIntro.Get.BeginShowingProgressBar(true);
		}

		override public void HandleFinishedDownloading()
		{
			// Runs on the engine's coroutine host, since the switch to loading must wait before
			// the next milestone.
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine( Handle_FinishDownloading(), string.Empty ));
		}

		private IEnumerator Handle_FinishDownloading()
		{
			RALREVAN.TK2D.SplashIntro.Get.Notify_DownloadFinishedOrSkipped();
			// The load milestone must start only after the splash has finished switching from
			// downloading to loading.
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( RALREVAN.TK2D.SplashIntro.Get.Handle_SwitchFromDownloadingToLoading(), string.Empty ) );
			SplashIntro.Get.StartingLoadingMilestone("MTLTK2D Load");
		}
		#endregion
		
		// static variables
		private static AssetBundleHelper s_instance;

	}
}
