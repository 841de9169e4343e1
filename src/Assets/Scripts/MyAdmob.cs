/*
 * Manages Google Mobile Ads banner, interstitial and rewarded video ads as a singleton. Awake
 * initializes the SDK, requests a bottom banner and an interstitial, subscribes to rewarded-video
 * events and preloads a video. Showing an ad that is not loaded requests it with a flag that shows
 * it once loaded. After an interstitial or rewarded video closes, a new one is requested. The
 * callback fields hold the latest caller's success and load-failure actions for the pending
 * rewarded video.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

namespace Game
{
    public class MyAdmob : SingletonMonoBehaviour<MyAdmob>
    {
        public BannerView BottomBanner;
        public RewardBasedVideoAd RewardVideo;
        public InterstitialAd Interstitial;

        private Action RewardedVideoSuccessCallback;
        private Action RewardedVideoFailedToLoadCallback;
        /// <summary>
        /// When true, OnAdRewardVideoLoaded shows the video at once; each RequestRewardedVideo call
        /// sets it.
        /// </summary>
        private bool RewardedVideoShowNow = false;

        // テストデバイスID
        string testDeviceID = "YOUR_TEST_DEVICE_ID";

        // アプリID
        private string appId = "YOUR_ADMOB_APP_ID";

        // バナー広告ID
        private string adBannerId = "YOUR_BANNER_AD_UNIT_ID";

        // インタースティシャル（全画面）広告ID
        private string adInterstitialId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        // リワード広告ID
        private string adRewardVideoId = "YOUR_REWARDED_AD_UNIT_ID";

        private void Awake()
        {
            base.Awake();
            MobileAds.Initialize(appId);
            RequestBanner();
            RequestInterstitial();

            // RewardBasedVideoAd is a shared instance, so its handlers are attached once here
            // rather than on every request.
            RewardVideo = RewardBasedVideoAd.Instance;
            RewardVideo.OnAdLoaded += OnAdRewardVideoLoaded;
            RewardVideo.OnAdFailedToLoad += OnAdRewardVideoFailedToLoad;
            RewardVideo.OnAdRewarded += OnAdRewardVideoRewarded;
            RewardVideo.OnAdClosed += OnAdRewardVideoClosed;
            RequestRewardedVideo();
        }

        // 広告のリクエストをする
        private void RequestBanner()
        {
            // すでにある場合は消す
            if (BottomBanner != null)
            {
                BottomBanner.Destroy();
                BottomBanner = null;
            }

            // 広告の作成
            BottomBanner = new BannerView(adBannerId, AdSize.SmartBanner, AdPosition.Bottom);
            // Every request in this class marks the simulator and testDeviceID as test devices.
            AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice(testDeviceID).Build();
            BottomBanner.LoadAd(request);

            // Each call builds a new BannerView and attaches handlers to it; the banner is shown
            // only once it has loaded.
            BottomBanner.OnAdLoaded += OnAdBottomBannerLoaded;
            BottomBanner.OnAdFailedToLoad += OnAdBottomBannerFailedToLoad;
        }

        public void OnAdBottomBannerLoaded(object sender, EventArgs args)
        {
            BottomBanner.Show();
        }
        public void OnAdBottomBannerFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            // Retries the whole banner request after 300 seconds. RequestBanner destroys the
            // failed view first.
            Invoke("RequestBanner", 300);
        }


        // インタースティシャル（全画面）広告リクエスト
        private void RequestInterstitial( bool show = false )
        {
            if(Interstitial != null)
            {
                Interstitial.Destroy();
                Interstitial = null;
            }

            // 広告の作成
            Interstitial = new InterstitialAd(adInterstitialId);
            AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice(testDeviceID).Build();
            Interstitial.LoadAd( request );

            Interstitial.OnAdLoaded += 
                ( object sender, EventArgs args) => {
                    if( show )
                    {
                        if(Interstitial.IsLoaded())
                        {
                             Interstitial.Show();
                        }
                    }
                };
            Interstitial.OnAdClosed += ( object sender, EventArgs args) => {
                    RequestInterstitial();
                };
        }

        // インタースティシャル（全画面）広告表示
        public void ShowInterstitial()
        {
            if (Interstitial == null|| !Interstitial.IsLoaded())
            {
                RequestInterstitial(true);
            }
            else
            {
                Interstitial.Show();
            }
        }

        // リワード広告リクエスト
        private void RequestRewardedVideo(bool show = false, Action LoadFailedCallback = null)
        {
            // Both values are overwritten on each request, so only the latest caller's failure
            // action is kept.
            RewardedVideoShowNow = show;
            RewardedVideoFailedToLoadCallback = LoadFailedCallback;
            AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice(testDeviceID).Build();
            RewardVideo.LoadAd(request, adRewardVideoId);

        }


        // リワード広告ロード完了
        private void OnAdRewardVideoLoaded(object sender, EventArgs args)
        {
            if( RewardedVideoShowNow )
            {
                if ( RewardVideo.IsLoaded())
                {
                    RewardVideo.Show();
                }
            }
            // A load succeeded, so the failure action no longer applies.
            RewardedVideoFailedToLoadCallback = null;
        }

        // リワード広告ロード失敗
        private void OnAdRewardVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            // Runs the failure action at most once and drops both pending callbacks, so a later
            // reward cannot fire a stale success action.
            if (RewardedVideoFailedToLoadCallback != null)
            {
                RewardedVideoFailedToLoadCallback();
            }
            RewardedVideoSuccessCallback = null;
            RewardedVideoFailedToLoadCallback = null;
        }

        // リワード広告成功
        private void OnAdRewardVideoRewarded(object sender, Reward args)
        {
            // Cleared after running, so the success action fires at most once per show.
            if (RewardedVideoSuccessCallback != null)
            {
                RewardedVideoSuccessCallback();
                RewardedVideoSuccessCallback = null;
            }
        }

        // リワード広告終了
        private void OnAdRewardVideoClosed(object sender, EventArgs args)
        {
            // Preloads the next video without showing it and clears the success action, so closing
            // without a reward never runs it later.
            RequestRewardedVideo();
            RewardedVideoSuccessCallback = null;
        }

        // リワード広告表示
        public void ShowRewardedVideo(Action successCallback = null, Action LoadFailedCallback = null)
        {
            RewardedVideoSuccessCallback = successCallback;

            // リワード広告をロードしてなかったら、ロードして広告表示
            if (RewardVideo == null || !RewardVideo.IsLoaded())
            {
                RequestRewardedVideo( true, LoadFailedCallback );
            }
            // 成功していたら広告表示
            else
            {
                LoadFailedCallback = null;
                RewardVideo.Show();
            }
        }
    }

}
