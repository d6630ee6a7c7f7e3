// Plain stand-in for the GoogleMobileAds Unity plugin, old API (no ad network), written from the game's calls.

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        internal static string AppId { get; private set; }

        public static void Initialize(string appId) { AppId = appId; }
    }

    public class AdRequest
    {
        private AdRequest() { }

        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : System.EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : System.EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }
}
