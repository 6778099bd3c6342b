/// <summary>
/// Lists the video zone kinds, with None as the zero default.
/// </summary>
public enum ADCVideoZoneType
{
    None,
    Interstitial,
    V4VC
}
