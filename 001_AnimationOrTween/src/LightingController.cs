using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton set in Awake. Keeps one material copy per source material name, so every renderer
/// whose material has that name shares the same copy.
/// </summary>
public class LightingController: MonoBehaviour
{
    private const string ambientPropertyName = "_AmbientColor";
    private const int qualityIndexLow = 0;
    private const int qualityIndexHigh = 1;
    private const int qualityIndexEditorHigh = 2;

    public static LightingController Instance;

    public static bool HasInstance
    {
        get { return Instance != null; }
    }

    [SerializeField]
    private Color realtimeAmbientLight = Color.white;

    [SerializeField]
    private Color realtimeAmbientLightDynamic = Color.white;

    private bool hasInit = false;

    private Shader shaderDiffuse;
    private List<Shader> ignoreShaders;

    private Dictionary<string, Material> materialCache;

    // This should be used to completely disable dynamic lights globally, overriding FTUE/player preferences.  
    // Intended to be set before LightMe is called for the first time.
    private bool disableDynamicLights = false;

    private void Awake()
    {
        Instance = this;
        materialCache = new Dictionary<string, Material>();
        ignoreShaders = new List<Shader>();
        Init();
    }

    /// <summary>
    /// Dynamic lights are on only in the editor or when the displayShadows pref equals 1, and never
    /// while disableDynamicLights is set.
    /// </summary>
    public bool ShouldUseDynamicLights()
    {
        if (disableDynamicLights)
        {
            return false;
        }

        // disable dynamic shadows for whatever platform, we can still see things because of light probes, etc.
        // disable dynamic lighting if the user has turned off shadows
        if (Application.isEditor || PlayerPrefs.GetInt("displayShadows", 0) == 1)
        {
            return true;
        }

        return false;
    }

    private void Init()
    {
        if (hasInit) return;

        float sTime = Time.realtimeSinceStartup;
        // Quality level changes only in dynamic mode. Otherwise it is left as it was.
        if (ShouldUseDynamicLights() == true)
        {
            QualitySettings.SetQualityLevel(qualityIndexHigh, false);
        }

        shaderDiffuse = Shader.Find("Diffuse");

        // Materials using this shader keep their own shader even when the other copies are
        // switched to Diffuse.
        ignoreShaders.Add(Shader.Find("Custom/Blend 2 Textures Mask Lerp"));

        // our materials need to be unique so we can adjust ambient light at runtime per level.

        hasInit = true;

        // hasInit is already true here, so this LightMe call is not skipped by its guard.
        if (ShouldUseDynamicLights() == true)
        {
            LightMe(gameObject, true);
            RenderSettings.ambientLight = realtimeAmbientLightDynamic;
        }
        else
        {
            RenderSettings.ambientLight = realtimeAmbientLight;
        }

        Debug.Log("[LightingController] Set up for Dynamic Lighting finished! Took " + (Time.realtimeSinceStartup - sTime), this);
    }

    /// <summary>
    /// Static objects get cached material copies and stop casting shadows. Non-static objects only
    /// stop receiving shadows. Does nothing until Init has run.
    /// </summary>
    public void LightMe(GameObject go, bool isStatic = false)
    {
        if (hasInit == false) return;

        // grab children renderers
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>(false);
        foreach (Renderer mr in renderers)
        {
            // manually exclude particle systems
            if (mr is ParticleRenderer || mr is ParticleSystemRenderer)
            {
                continue;
            }

            // we dont cast shadows because our lighting are already baked.
            if (isStatic == true)
            {
                // Null material slots stay null in the copy array.
                Material[] materials = mr.sharedMaterials;
                Material[] copyMaterials = new Material[materials.Length];
                for (int i = 0; i < materials.Length; ++i)
                {
                    if (mr.sharedMaterials[i] == null)
                    {
                        continue;
                    }
                    // Cache key is the material name. The first material seen with a name decides
                    // the copy for every later material with that name.
                    if (materialCache.ContainsKey(materials[i].name) == false)
                    {
                        // In dynamic mode copies use Diffuse unless the shader is ignored.
                        // Otherwise the copy keeps the source shader.
                        Shader shader = shaderDiffuse;
                        Shader checkShader = materials[i].shader;
                        bool checkIgnore = ignoreShaders.Contains(checkShader);
                        if (ShouldUseDynamicLights() == false || checkIgnore == true)
                        {
                            shader = checkShader;
                        }

                        Material newMaterial = new Material(shader);
                        newMaterial.CopyPropertiesFromMaterial(materials[i]);
                        
                        if (ShouldUseDynamicLights() == true)
                        {
                            newMaterial.shader = shader;
                            // Dynamic copies get a white _Color so the tint does not darken the
                            // lit result.
                            newMaterial.SetColor("_Color", Color.white);
                        }
                        newMaterial.name = materials[i].name;
                        materialCache.Add(materials[i].name, newMaterial);

                        copyMaterials[i] = newMaterial;
                    }
                    else
                    {
                        copyMaterials[i] = materialCache[materials[i].name];
                    }
                    
                    // if we're using a dynamic light, don't bother.
                    if (ShouldUseDynamicLights() == false)
                    {
                        mr.sharedMaterial.SetColor(ambientPropertyName, realtimeAmbientLight);
                    }
                }
                mr.materials = copyMaterials;
                mr.castShadows = false;

            }
            else
            {
                mr.receiveShadows = false;
            }
        }
    }

    /// <summary>
    /// Names enter the cache only through LightMe on static objects. An unknown name logs an error
    /// and returns null.
    /// </summary>
    public Material GetMaterial(string name)
    {
        Material result;
        if (materialCache.TryGetValue(name, out result))
        {
            return result;
        }

        Debug.LogError("Tried to get LightingController material that doesnt exist in the cache: " + name + " -- are you sure an object with this material exists underneath the lighting controller?", this);

        return null;
    }

    /// <summary>
    /// Changes only the field. It affects later LightMe calls, not the ambient light Init has
    /// already applied.
    /// </summary>
    public void InitAmbientFromRenderSettings()
    {
        realtimeAmbientLight = RenderSettings.ambientLight;
    }
    // Use for all-white cutscenes, triggers, etc.
    // The only light in those scenes is the controller so 255,255,255 is needed to set it that way.
    public void ResetAmbientToWhite()
    {
        realtimeAmbientLight = Color.white;
    }
}
