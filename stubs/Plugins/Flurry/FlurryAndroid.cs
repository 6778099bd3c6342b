// Stand-in for the Prime31 Flurry analytics plugin (analytics is not rebuilt): every call is accepted
// and nothing is sent.
using System.Collections.Generic;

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
    }

    public static void endTimedEvent(string eventName)
    {
    }
}
