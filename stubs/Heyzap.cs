// Stand-in for the Heyzap ads SDK: as the started network has, an ad of each kind is ready from
// launch; IsAvailable says whether one is loaded, Show plays it at once and uses it up, and Fetch
// loads the next. Nothing is downloaded or shown on a screen.
using UnityEngine;

namespace Heyzap
{
    public static class HZInterstitialAd
    {
        static bool loaded = true;

        public static void Fetch() { loaded = true; }
        public static bool IsAvailable() { return loaded; }

        public static void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("[Heyzap] interstitial shown");
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static bool loaded = true;
        static AdDisplayListener listener;

        public static void Fetch() { loaded = true; }
        public static bool IsAvailable() { return loaded; }
        public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }

        /// <summary>The video plays through, and the listener hears that it was watched to the end.</summary>
        public static void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("[Heyzap] incentivized video shown");
            listener?.Invoke("incentivized_result_complete", "default");
        }
    }
}
