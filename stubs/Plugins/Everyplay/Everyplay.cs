// Stand-in for the Everyplay video-recording SDK (video sharing is not rebuilt): recording is supported and
// a session records nothing; each start, stop, metadata, view and sharing call is written to the log.
using UnityEngine;

public static class Everyplay
{
    public static bool IsSupported()
    {
        return true;
    }

    public static bool IsRecordingSupported()
    {
        return true;
    }

    /// <summary>There is no camera to record the player's face with.</summary>
    public static bool FaceCamIsVideoRecordingSupported()
    {
        return false;
    }

    public static void Show()
    {
        Debug.Log("Everyplay: videos shown");
    }

    public static void ShowSharingModal()
    {
        Debug.Log("Everyplay: sharing modal shown");
    }

    public static void StartRecording()
    {
        Debug.Log("Everyplay: recording started");
    }

    public static void StopRecording()
    {
        Debug.Log("Everyplay: recording stopped");
    }

    /// <summary>Data attached to the recording.</summary>
    public static void SetMetadata(string key, object value)
    {
        Debug.Log("Everyplay: metadata " + key + "=" + value);
    }
}
