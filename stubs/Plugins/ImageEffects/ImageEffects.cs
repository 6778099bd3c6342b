// Stand-in for the ImageEffects helper of Unity's Standard Assets (image effects are not rebuilt): the
// distortion is not drawn; the source is handed on to the destination through the material.
using UnityEngine;

public static class ImageEffects
{
    /// <summary>Twirl/vortex distortion by angle (degrees) around center within radius (both in 0..1 screen units).</summary>
    public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
    {
        Graphics.Blit(source, destination, material);
    }
}
