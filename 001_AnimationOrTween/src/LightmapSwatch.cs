/*
 * Holds lightmap bake settings, sky light, directional light and shadow values, and an ambient
 * color as public serialized fields. The class has no methods, so it only stores these values on a
 * GameObject for other code to read.
 */
using UnityEngine;

public class LightmapSwatch : MonoBehaviour
{
	
	public float aoAmount;
	public float aoContrast;
	public float aoMaxDistance;
	public float bounceBoost;
	public float bounceIntensity;
	public int bounces;
	public float finalGatherContrastThreshold;
	public float finalGatherGradientThreshold;
	public int finalGatherInterpolationPoints;
	public int finalGatherRays;
	public int maxAtlasHeight;
	public int maxAtlasWidth;
	public int padding;
	public int lightmapBakeQuality;
	public float resolution;
	public Color skyLightColor;
	public float skyLightIntensity;
	public bool textureCompression;
	
	public Quaternion directionalLightRotation;
	public float directionalLightIntensity;
	public Color directionalLightColor;
	public float directionalLightShadowSoftness;
	public float directionalLightShadowSoftnessFade;
	public float directionalLightShadowStrength;
	public float directionalLightShadowBias;
	
	public Color ambientLightColor;
}
