namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// What an event map block holds.
    /// </summary>
    public enum EventBlockType
    {
        Random,
        Boss,
        Capture,
        Fork,
        Encounter,
        Auto
    }
}
