/// <summary>
/// Bit masks for layers 8, 9 and 31, with ActorAndGround combining the first two.
/// </summary>
public static class LayerMasks
{
    public const int Actor = (1 << 8);
    public const int Ground = (1 << 9);
    public const int UI = ((int)1 << 31);

    public const int ActorAndGround = (Actor | Ground);
}
