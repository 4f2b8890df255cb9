// Stands in for the Google Mobile Ads rewarded video: no ad network on this machine, so no ad loads and none rewards.
using System;
using StandIns;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class Reward : EventArgs
	{
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class RewardBasedVideoAd
	{
		private static readonly RewardBasedVideoAd s_pInstance = new RewardBasedVideoAd();

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<Reward> OnAdRewarded;

		public static RewardBasedVideoAd Instance
		{
			get { return s_pInstance; }
		}

		public bool IsLoaded()
		{
			return false;
		}

		/// <summary>
		/// Answers that no ad could be had.
		/// </summary>
		public void LoadAd(AdRequest request, string adUnitId)
		{
			ServiceLog.Report("GoogleMobileAds", "load rewarded video for unit " + adUnitId + ": no fill");
			if (OnAdFailedToLoad != null)
			{
				OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
			}
		}

		/// <summary>
		/// No ad is loaded, so the ad view closes at once without a reward.
		/// </summary>
		public void Show()
		{
			ServiceLog.Report("GoogleMobileAds", "show rewarded video: none loaded");
			if (OnAdClosed != null)
			{
				OnAdClosed(this, EventArgs.Empty);
			}
		}
	}
}
