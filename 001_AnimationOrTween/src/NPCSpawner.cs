/// <summary>
/// Spawner options for NPC selection, NPC source and the stop condition.
/// </summary>
public enum NpcSpawnerSelectionType
{
    Explicit,
    TagBased
}
public enum SpawnerNpcOrigin
{
    EXPLICIT,
    LEVEL_LIST
}
public enum SpawnerStopCondition
{
    NUM_LOOPS,
    NUM_EXISTING
}
