namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// How a tracked amount is compared with a stage's goal.
    /// </summary>
    public enum AchievementComparisonType
    {
        Equal
    }
}
