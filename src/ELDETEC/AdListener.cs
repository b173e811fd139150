namespace ELDETEC
{
    using System;
    using UnityEngine;

    /// <summary>
    /// The game's side of the ad network (AdNetwork; a stand-in under stubs/ here). Kept across scene
    /// loads (SceneMgr counts an interstitial call just before each load), so the every-Nth count
    /// carries over; a later scene's AdListener is removed as a duplicate. The first AdListener
    /// shows the banner when it wakes.
    /// </summary>
    public class AdListener : SingletonMonoBehaviour<AdListener>
    {
        /// <summary>
        /// ShowInterstitialByRate shows an interstitial on every cInterstitialRate-th call.
        /// </summary>
        public const int cInterstitialRate = 3;

        /// <summary>
        /// Called when a rewarded video was watched to the end, before userCallbackOnRewardClose.
        /// </summary>
        public Action userCallbackOnReward;

        /// <summary>
        /// Called when a rewarded video is closed; with no userCallbackOnReward before it, the
        /// video was cancelled.
        /// </summary>
        public Action userCallbackOnRewardClose;

        private int interstitialCount = 0;

        protected override void Awake()
        {
            base.Awake();
            if (Instance != this)
            {
                return;
            }
            DontDestroyOnLoad(gameObject);
            AdNetwork.Banner.Show();
        }

        public bool IsLoadedRewardBasedVideo()
        {
            return AdNetwork.RewardedVideo.IsLoaded();
        }

        public void ShowRewardBasedVideo()
        {
            if (!IsLoadedRewardBasedVideo())
            {
                return;
            }
            AdNetwork.RewardedVideo.Show(onRewarded, onRewardClosed);
        }

        public void ShowInterstitialByRate()
        {
            interstitialCount++;
            if (interstitialCount % cInterstitialRate == 0)
            {
                AdNetwork.Interstitial.Show();
            }
        }

        public void HideBanner()
        {
            AdNetwork.Banner.Hide();
        }

        private void onRewarded()
        {
            if (userCallbackOnReward != null)
            {
                userCallbackOnReward();
            }
        }

        private void onRewardClosed()
        {
            if (userCallbackOnRewardClose != null)
            {
                userCallbackOnRewardClose();
            }
        }
    }
}
