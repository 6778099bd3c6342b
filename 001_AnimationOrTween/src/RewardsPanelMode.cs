/// <summary>
/// Rewards panel modes, where SpecificEvent aliases Event, leaving two distinct values.
/// </summary>
public enum RewardsPanelMode
{
    Event,
    SpecificEvent = Event,
    Leaderboard
}
