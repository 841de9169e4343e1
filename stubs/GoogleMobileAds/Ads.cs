// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): no ad network; ads fail to load unless the host lets them deliver.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    // The host's switch on the (absent) ad network. Ad events arrive on the next frame, as the network's answers would.
    public static class AdNetwork
    {
        static bool deliver, hooked;
        static readonly List<Action> pending = new List<Action>();

        // false (the default, and again after Engine.Reset): every LoadAd raises OnAdFailedToLoad.
        // true: LoadAd raises OnAdLoaded, and a shown rewarded video raises OnAdRewarded, then OnAdClosed.
        public static bool Deliver { get => deliver; set { Hook(); deliver = value; } }

        // What was shown since the last Engine.Reset: "banner <unit id>", "interstitial <unit id>", "rewarded video <unit id>".
        public static readonly List<string> Shown = new List<string>();

        internal static void Later(Action a) { Hook(); pending.Add(a); }

        internal static void Show(string what)
        {
            Hook();
            Shown.Add(what);
            Debug.Log("Ad shown: " + what);
        }

        internal static void Load(Func<bool> alive, Action<bool> answer)
            => Later(() => { if (alive()) answer(deliver); });

        internal static AdFailedToLoadEventArgs NoFill()
            => new AdFailedToLoadEventArgs();

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Engine.AfterUpdate += Update;
            Engine.ResetHooks += Reset;
        }

        static void Update()
        {
            var now = pending.ToArray();
            pending.Clear();
            foreach (var a in now)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Reset()
        {
            deliver = false;
            pending.Clear();
            Shown.Clear();
            RewardBasedVideoAd.instance = null;
            Engine.AfterUpdate -= Update;
            Engine.ResetHooks -= Reset;
            hooked = false;
        }
    }

    public static class MobileAds
    {
        // Nothing to set up without a network.
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        // Test devices only matter to a real network.
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    /// <summary>
    /// Empty here; the library's failure arguments carry a Message.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Empty here; the library's Reward carries a Type and an Amount.
    /// </summary>
    public class Reward : EventArgs
    {
    }

    public class BannerView
    {
        readonly string adUnitId;
        bool destroyed;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
            => AdNetwork.Load(() => !destroyed, ok =>
            {
                if (ok) OnAdLoaded?.Invoke(this, EventArgs.Empty);
                else OnAdFailedToLoad?.Invoke(this, AdNetwork.NoFill());
            });

        public void Show() { if (!destroyed) AdNetwork.Show("banner " + adUnitId); }
        public void Destroy() { destroyed = true; }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded, destroyed;
        /// <summary>
        /// Only these two events exist here, so a failed load raises nothing; the library's
        /// InterstitialAd also has OnAdFailedToLoad.
        /// </summary>
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
            => AdNetwork.Load(() => !destroyed, ok =>
            {
                loaded = ok;
                if (ok) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });

        public bool IsLoaded() => loaded;

        // Shows the loaded ad; it is closed on the next frame.
        public void Show()
        {
            if (!loaded || destroyed) return;
            loaded = false;
            AdNetwork.Show("interstitial " + adUnitId);
            AdNetwork.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        public void Destroy() { destroyed = true; loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        internal static RewardBasedVideoAd instance;
        public static RewardBasedVideoAd Instance => instance ?? (instance = new RewardBasedVideoAd());

        bool loaded;
        string adUnitId;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            var me = this;
            AdNetwork.Load(() => instance == me, ok =>
            {
                loaded = ok;
                if (ok) OnAdLoaded?.Invoke(this, EventArgs.Empty);
                else OnAdFailedToLoad?.Invoke(this, AdNetwork.NoFill());
            });
        }

        public bool IsLoaded() => loaded;

        // Shows the loaded video; on the next frame it has been watched: OnAdRewarded, then OnAdClosed.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            AdNetwork.Show("rewarded video " + adUnitId);
            AdNetwork.Later(() =>
            {
                OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
