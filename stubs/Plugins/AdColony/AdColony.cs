// Stand-in for the AdColony video-ads SDK (ads are not rebuilt): no video is ever available, and a
// request to show one finishes at once with no ad shown.
using System;

public static class AdColony
{
    /// <summary>Called with whether an ad was shown when a video request ends.</summary>
    public static Action<bool> OnVideoFinished;

    public static void Configure(string appVersion, string appId, string[] zoneIds)
    {
    }

    public static bool IsVideoAvailable(string zoneId)
    {
        return false;
    }

    /// <summary>Shows nothing: calls OnVideoFinished(false).</summary>
    public static bool ShowVideoAd(string zoneId)
    {
        if (OnVideoFinished != null)
        {
            OnVideoFinished(false);
        }
        return false;
    }
}
