/// <summary>
/// Lists five flicker curve kinds: Lerp, Decay, Sine, Saw and Square.
/// </summary>
public enum FlickerType
{
    Lerp,
    Decay,
    Sine,
    Saw,
    Square,
}
