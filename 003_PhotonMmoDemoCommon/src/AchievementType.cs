namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The kinds of achievement; Repeated is a second spelling of Repeat.
    /// </summary>
    public enum AchievementType
    {
        Daily,
        Event,
        Pool,
        Mastery,
        Repeat,
        Repeated = Repeat
    }
}
