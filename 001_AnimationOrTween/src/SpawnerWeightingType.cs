/// <summary>
/// Spawner weighting modes: AREA, EXPLICIT or PER_UNIT.
/// </summary>
public enum SpawnerWeightingType
{
    AREA,
    EXPLICIT,
    PER_UNIT
}
