/// <summary>
/// Horizontal and vertical safe frame anchors, each with Centered as its zero default.
/// </summary>
public enum SafeFrameAnchorX
{
    Centered,
    Left,
    Right
}
public enum SafeFrameAnchorY
{
    Centered,
    Top,
    Bottom
}
