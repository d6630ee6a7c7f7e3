// Plain stand-in for the GoogleMobileAds Unity plugin, old API (no ad network), written from the game's calls.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>Loads at once (raising OnAdLoaded); Show raises OnAdOpening then OnAdClosed and uses the ad up.</summary>
    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;
        private bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            string error = destroyed ? "Ad was destroyed."
                : request == null ? "Ad request is null."
                : string.IsNullOrEmpty(adUnitId) ? "Invalid ad unit id."
                : null;
            if (error != null)
            {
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
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
            destroyed = true;
        }
    }
}
