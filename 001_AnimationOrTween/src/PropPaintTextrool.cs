/// <summary>
/// Prop painting options for the brush shape and for how props are selected.
/// </summary>
public enum PropPaintType
{
    Point,
    Radial,
    Rectangle
}

public enum PropPaintPropSelection
{
    Static,
    Increment,
    Random
}
