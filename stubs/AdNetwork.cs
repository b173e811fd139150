// Stand-in for the ad network SDK behind ELDETEC.AdListener (src/ELDETEC/AdListener.cs). The SDK
// can't be had here, so this is not it: it shows nothing, always reports a rewarded video as loaded
// and, when one is shown, reports it watched to the end (the reward callback, then the close
// callback, both at once inside Show). It records how many interstitials and rewarded videos were
// shown and whether the banner is shown; tests read (and may reset) these static fields.
using System;

namespace AdNetwork
{
    public static class RewardedVideo
    {
        /// <summary>How many rewarded videos were shown.</summary>
        public static int ShownCount;

        /// <summary>Host-side: false makes the viewer close the next videos before the end.</summary>
        public static bool WatchToEnd = true;

        public static bool IsLoaded()
        {
            return true;
        }

        /// <summary>Watched to the end: onRewarded, then onClosed; else onClosed alone.</summary>
        public static void Show(Action onRewarded, Action onClosed)
        {
            ShownCount++;
            if (WatchToEnd && onRewarded != null) onRewarded();
            if (onClosed != null) onClosed();
        }
    }

    public static class Interstitial
    {
        /// <summary>How many interstitials were shown.</summary>
        public static int ShownCount;

        public static void Show()
        {
            ShownCount++;
        }
    }

    public static class Banner
    {
        /// <summary>Whether the banner is shown (Show) or hidden (Hide).</summary>
        public static bool IsShown;

        public static void Show()
        {
            IsShown = true;
        }

        public static void Hide()
        {
            IsShown = false;
        }
    }
}
