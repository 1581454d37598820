// Stand-in for the Heyzap ad SDK (namespace Heyzap). No ads are served: Fetch makes a rewarded
// video available at once and Show plays it to the end; each prints what it does.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int options)
        {
            Console.WriteLine("Heyzap: started for " + publisherId);
        }

        public static void ShowMediationTestSuite()
        {
            Console.WriteLine("Heyzap: mediation test suite opened");
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        static AdDisplayListener listener;
        static bool available;

        internal static void Reset()
        {
            listener = null;
            available = false;
        }

        public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }

        public static bool IsAvailable() { return available; }

        public static void Fetch()
        {
            available = true;
            listener?.Invoke("available", "");
        }

        public static void Show()
        {
            if (!available) return;
            available = false;
            Console.WriteLine("Heyzap: rewarded video played");
            listener?.Invoke("incentivized_result_complete", "");
            Fetch();
        }
    }

    public static class HZInterstitialAd
    {
        public static void Show()
        {
            Console.WriteLine("Heyzap: interstitial shown");
        }
    }
}
