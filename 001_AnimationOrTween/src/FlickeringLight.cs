using UnityEngine;


/// <summary>
/// Simple flicker effect for intensity, range and color.
/// </summary>
public class FlickeringLight : MonoBehaviour
{
	
	/// <summary>
	/// Each modulator only drives its own property when its use flag is set; the others are left as
	/// the light already has them.
	/// </summary>
	public FlickerModulator intensityMod, rangeMod, colorMod;
	public Color colorA;  // min
    public Color colorB;  // max
	
	/// <summary>
	/// Other lights to flicker in sync with this one.
	/// </summary>
	public Light[] Lights;
		
	private float intensity;
	private float range;
	private Color color;
	
	private Light locallight;
	
	
	
	#region Unity Methods
	
	void Awake()
	{
		// The local light may be absent; UpdateLight skips null lights, so only the Lights array
		// is driven then.
		locallight = GetComponent<Light>();
		
		// Reset flicker times
		intensityMod.Reset();
		colorMod.Reset();
		rangeMod.Reset();
	}
	
	
	void Update()
	{
        UpdateModulators();
		UpdateLight(this.locallight);
		
		foreach (Light light in Lights)
		{
			UpdateLight(light);	
		}
	}
	
	#endregion
	
	
	private void UpdateLight(Light light)
	{
		if (light != null)
		{
			if (intensityMod.use)
			{
				light.intensity = this.intensity;
			}
			
			if (rangeMod.use)
			{
				light.range = this.range;
			}
			
			if (colorMod.use)
			{
				light.color = this.color;
			}
		}
	}	
	
	
	private void UpdateModulators()
    {
        if (intensityMod.use)
		{
			intensity = intensityMod.Update();
		}

		if (rangeMod.use)
		{
			range = rangeMod.Update();
		}
		
        if (colorMod.use)
        {
			// The colour modulator's output is the Lerp factor between colorA and colorB;
			// Color.Lerp clamps it to 0..1, so 0.5 gives the midpoint.
			color = Color.Lerp(colorA, colorB, colorMod.Update());
        }
    }
	
}
