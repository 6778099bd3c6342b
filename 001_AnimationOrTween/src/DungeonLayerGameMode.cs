/// <summary>
/// Names the mode a dungeon layer runs, from Walkthru through Carry.
/// </summary>
public enum DungeonLayerGameMode
{
    Walkthru,
    Quota,
    Waves,
    Boss,
    Carry
}
