// Plain stand-in for the GoogleMobileAds Unity plugin, old API (no ad network), written from the game's calls.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>Singleton. Loads at once (raising OnAdLoaded); Show raises OnAdOpening, OnAdStarted,
    /// OnAdRewarded (Type "Reward", Amount 1) and OnAdClosed, and uses the ad up.</summary>
    public class RewardBasedVideoAd
    {
        private bool loaded;

        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();

        // Stand-in only: a fresh world (UnityEngine.Engine.Reset) gets a fresh plugin, without the old world's handlers.
        static RewardBasedVideoAd() { UnityEngine.Engine.ResetHooks += () => Instance = new RewardBasedVideoAd(); }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        private RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            string error = request == null ? "Ad request is null."
                : string.IsNullOrEmpty(adUnitId) ? "Invalid ad unit id."
                : null;
            if (error != null)
            {
                loaded = false;
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = error });
                return;
            }
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
