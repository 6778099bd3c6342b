/// <summary>
/// Selects the composite texture size, with Default as the zero value.
/// </summary>
public enum CompositeTextureSizeEnum
{
    Default,
    High,
    Low
}
