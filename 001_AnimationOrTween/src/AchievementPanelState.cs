/// <summary>
/// Marks where the achievement panel appears: loading screen, town or dungeon.
/// </summary>
public enum AchievementPanelState
{
    OnLoadingScreen,
    InTown,
    InDungeon
}
