/// <summary>
/// Internal texture categories: transparent, opaque or tinted overlay.
/// </summary>
internal enum TextureType
{
    Transparent,
    Opaque,
    TintedOverlay
}
