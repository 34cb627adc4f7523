/*
 * Stand-in for the AdMob service (an ad service, not rebuilt). A banner shows once loaded, as the
 * service's do, keeps whether it is shown and prints when that changes; an interstitial is loaded
 * after LoadAd and, when shown, prints and raises OnAdClosed.
 */
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdFailedToLoad;

        /// <summary>Not AdMob API: whether the banner is on screen.</summary>
        public bool IsShown { get; private set; }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request)
        {
            SetShown(true);
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show() { SetShown(true); }
        public void Hide() { SetShown(false); }
        public void Destroy() { SetShown(false); }

        void SetShown(bool shown)
        {
            if (shown != IsShown)
                Console.WriteLine(shown ? "Banner ad shown" : "Banner ad hidden");
            IsShown = shown;
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdFailedToLoad;
        bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }
        public void Destroy() { loaded = false; }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Console.WriteLine("Interstitial ad shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
