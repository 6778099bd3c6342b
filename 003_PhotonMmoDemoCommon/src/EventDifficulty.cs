namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The difficulty tiers of an event.
    /// </summary>
    public enum EventDifficulty
    {
        Easy,
        Medium,
        Hard
    }
}
