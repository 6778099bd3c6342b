// Stand-in for the Everyplay video-recording SDK (video sharing is not rebuilt): not supported here.
public static class Everyplay
{
    public static bool IsSupported()
    {
        return false;
    }

    public static bool IsRecordingSupported()
    {
        return false;
    }

    public static bool FaceCamIsVideoRecordingSupported()
    {
        return false;
    }

    public static void Show()
    {
    }

    public static void ShowSharingModal()
    {
    }

    /// <summary>Recording is unsupported: nothing is recorded.</summary>
    public static void StartRecording()
    {
    }

    public static void StopRecording()
    {
    }

    /// <summary>Data attached to the recording; there is none to attach it to.</summary>
    public static void SetMetadata(string key, object value)
    {
    }
}
