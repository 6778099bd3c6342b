/// <summary>
/// The progress shown while connecting.
/// </summary>
public static class ProgressIndicatorGUI
{
    /// <summary>
    /// Each value is the number of sections the progress bar is split into for that kind of
    /// connection. Connecting is one section; the definition loading that follows sets its own.
    /// </summary>
    public enum ConnectionType
    {
        Connect = 1,
    }
}
