namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The animation an emote plays.
    /// </summary>
    public enum EmoteAnimation
    {
        None,
        Cheer
    }
}
