namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// What a stage's goal counts, beyond the tracked amount.
    /// </summary>
    public enum AchievementGoalType
    {
        None,
        TimeInZone,
        StayOnline
    }
}
