// Stand-in for the Prime31 Flurry analytics plugin (analytics is not rebuilt): every call is accepted
// and nothing is sent; each event logged is written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FlurryAndroid
{
    public static void onStartSession(string apiKey, bool initializeInAppAds, bool enableTestAds)
    {
    }

    public static void onEndSession()
    {
    }

    public static void setUserID(string userId)
    {
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        Debug.Log("Analytics event " + eventName + string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value)));
    }

    public static void endTimedEvent(string eventName)
    {
    }
}
