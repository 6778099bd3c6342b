using UnityEngine;
using System.Linq;

/// <summary>
/// To use this, put this on the same node as a mesh renderer. Add MorningGlowShader to our list of shaders.
/// Make sure object has a material with MorningGlow shader set.
/// Note that this is a diffuse shader and WILL be darkened in certain lighting.
/// Create new shader based on MorningGlow.shader if this is not desired.
/// </summary>
public class MorningGlowUser : MonoBehaviour
{
    /// <summary>
    /// One manager is shared by all users. The first Start to run creates it.
    /// </summary>
    public static MorningGlowShaderManager Instance { get; private set; }

    private const string shaderName = "MorningGlow";
    private const string shaderColorName = "_AlphaMod";

    public Color glowColor;
    private Material material;
    public bool delayGlow = false;

    private void Start()
    {
        if (Instance == null)
        {
            Instance = new GameObject("MorningGlowShaderManager").AddComponent<MorningGlowShaderManager>();
        }

        // With delayGlow set before Start, no material is looked up. DelayedStart must run before
        // the glow updates.
        if (delayGlow)
            return;

        // renderer.materials returns per-renderer copies. If no material uses the MorningGlow
        // shader, the component removes itself.
        material = renderer.materials.Where(mat => mat.shader.name == shaderName).DefaultIfEmpty(null).First();
        if (material == null)
        {
            Debug.LogError("Could not find material");
            GameObject.Destroy(this);
            return;
        }
        material.SetColor(shaderColorName, glowColor);
    }

    private void LateUpdate()
    {
        if (delayGlow)
            return;

        // Alpha is overwritten every frame by the manager, so an alpha set in the inspector only
        // lasts until the first LateUpdate.
        glowColor.a = Instance.cycleVariable;
        material.SetColor(shaderColorName, glowColor);
    }

    public void DelayGlow()
    {
        delayGlow = true;
    }

    public void DelayedStart()
    {
        material = renderer.materials.Where(mat => mat.shader.name == shaderName).DefaultIfEmpty(null).First();
        if (material == null)
        {
            Debug.LogError("Could not find material");
            GameObject.Destroy(this);
            return;
        }
        material.SetColor(shaderColorName, glowColor);
        delayGlow = false;
    }
}
