using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

using GoogleMobileAds.Api;
using UnityEngine;

using RALREVAN;

namespace RALREVAN.GoogleAds
{
    public class GoogleAdsService : IAdService
    {
        #region MEMBERS
        private string m_strAdUnitId;
        private List<AdsManager.PreloadComplete> m_lst_pLoadingCallbacks;
        #endregion MEMBERS

        #region CTOR
        /// <summary> Creates a new instance of <see cref="GoogleAdsService"/>. </summary>
        public GoogleAdsService() { }
        #endregion CTOR

        #region PROPERTIES
        public bool AdIsAvailable
        {
            get { return RewardBasedVideoAd.Instance.IsLoaded(); }
        }
        #endregion PROPERTIES

        #region PUBLIC
        public void Register()
        {
            #if UNITY_ANDROID
            m_strAdUnitId = JSONData.Get.Tuning_Base.Ads.AndroidAdUnitID;
            #elif UNITY_IPHONE
            m_strAdUnitId = JSONData.Get.Tuning_Base.Ads.IOSAdUnitID;
            #endif

            AppLovin.SetSdkKey(JSONData.Get.Tuning_Base.Ads.AppLovinSDKKey);
            AppLovin.InitializeSdk();
        }

        public void PlayAd(AdsManager.AdComplete callback)
        {
            RALREVANEngine.Get.StartCoroutine(PlayAdImpl(callback));
        }

        public void PreloadAd(AdsManager.PreloadComplete callback)
        {
            if (m_lst_pLoadingCallbacks != null)
            {
                if (callback != null)
                {
                    m_lst_pLoadingCallbacks.Add(callback);
                }

                return;
            }

            m_lst_pLoadingCallbacks = new List<AdsManager.PreloadComplete>();

            if (callback != null)
            {
                m_lst_pLoadingCallbacks.Add(callback);
            }

            RALREVANEngine.Get.StartCoroutine(PreloadAdImpl());
        }
		#endregion PUBLIC

        #region PRIVATE
        private IEnumerator PlayAdImpl(AdsManager.AdComplete callback)
        {
            bool bComplete = false;
            bool bRewarded = false;

            EventHandler<EventArgs> pClosedCallback = (sender, e) =>
                {
                    bComplete = true;
                };

            EventHandler<Reward> pRewardedCallback = (sender, reward) =>
                {
                    bRewarded = true;
                };

            RewardBasedVideoAd.Instance.OnAdClosed += pClosedCallback;
            RewardBasedVideoAd.Instance.OnAdRewarded += pRewardedCallback;

            RewardBasedVideoAd.Instance.Show();

            while (!bComplete)
            {
                yield return null;
            }

            RewardBasedVideoAd.Instance.OnAdClosed -= pClosedCallback;
            RewardBasedVideoAd.Instance.OnAdRewarded -= pRewardedCallback;

            if (callback != null)
            {
                callback(bRewarded);
            }
        }

        private IEnumerator PreloadAdImpl()
        {
            bool bDone = false;
            string strError = null;

            EventHandler<EventArgs> loadedCallback = (sender, e) =>
                {
                    if (!AdIsAvailable)
                    {
                        strError = "Success received but ad not available";
                    }

                    bDone = true;
                };

            EventHandler<AdFailedToLoadEventArgs> failedCallback = (sender, e) =>
                {
                    strError = e.Message ?? "Unknown error";
                    bDone = true;
                };

            RewardBasedVideoAd.Instance.OnAdLoaded += loadedCallback;
            RewardBasedVideoAd.Instance.OnAdFailedToLoad += failedCallback;

            if (AdIsAvailable)
            {
                bDone = true;
            }
            else
            {
                AdRequest pRequest = new AdRequest.Builder().Build();
                RewardBasedVideoAd.Instance.LoadAd(pRequest, m_strAdUnitId);
            }

            while (!bDone)
            {
                yield return null;
            }

            RewardBasedVideoAd.Instance.OnAdLoaded -= loadedCallback;
            RewardBasedVideoAd.Instance.OnAdFailedToLoad -= failedCallback;

            bool bSuccessful = (strError == null);

            List<AdsManager.PreloadComplete> lst_pCallbacks = m_lst_pLoadingCallbacks;
            m_lst_pLoadingCallbacks = null;

            foreach (var pCallback in lst_pCallbacks)
            {
                pCallback.Invoke(bSuccessful);
            }
        }
        #endregion PRIVATE
    }
}
