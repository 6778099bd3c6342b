/*
 * Camera image effect that, on each render, passes its angle, center and radius with the base
 * class material to the shared distortion routine.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("Image Effects/Displacement/Twirl")]
public class TwirlEffect : ImageEffectBase
{
	/// <summary>
	/// The radius and center fields are Vector2 values. With the defaults, the effect is centred on
	/// the middle of the image.
	/// </summary>
	public Vector2 radius= new Vector2(0.3f,0.3f);
	public float angle= 50;
	public Vector2 center = new Vector2(0.5f,0.5f);
	
	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	}
}
