/*
 * Keeps a single scene-wide instance that sets the realtime ambient color and pushes it into
 * materials exposing an _AmbientColor property. ApplyFakeAmbient gives each such renderer a copy
 * of its material, cached per source material, then writes the stored color into it.
 * InitFromRenderSettings and ResetToWhite only change the stored color, so they take effect on the
 * next ApplyFakeAmbient call.
 */
using UnityEngine;
using System.Collections.Generic;

public class AmbientLightChanger : MonoBehaviour
{
  private const string ambientPropertyName = "_AmbientColor";
  private Dictionary<Material, Material> materials;

  [SerializeField]
  private Color realtimeAmbientLight = Color.white;

  private static AmbientLightChanger instance = null;
  public static AmbientLightChanger Instance
  {
    get
    {
      return instance;
    }
  }

  private void Awake()
  {
    // A second instance only logs an error; it still replaces the first as Instance.
    if (AmbientLightChanger.instance != null)
    {
      Debug.LogError("You may have more than one AmbientLightChanger in the scene! BAD!");
    }

    AmbientLightChanger.instance = this;

    RenderSettings.ambientLight = realtimeAmbientLight;
    materials = new Dictionary<Material, Material>();
  }

  public void InitFromRenderSettings()
  {
    this.realtimeAmbientLight = RenderSettings.ambientLight;
  }

  public void ResetToWhite()
  {
    this.realtimeAmbientLight = Color.white;
  }

  public void ApplyFakeAmbient(GameObject obj)
  {
    Renderer[] array = obj.GetComponentsInChildren<Renderer>(true);
    for (int i = 0; i < array.Length; i++)
    {
      Renderer renderer = array[i];
      if (renderer.sharedMaterial == null)
      {
        continue;
      }
      if (!renderer.sharedMaterial.HasProperty("_AmbientColor"))
      {
        continue;
      }
      if (!this.materials.ContainsKey(renderer.sharedMaterial))
      {
        Material material = new Material(renderer.sharedMaterial.shader);
        material.CopyPropertiesFromMaterial(renderer.sharedMaterial);
        material.name = renderer.sharedMaterial.name + " (AmbientInstance)";
        this.materials.Add(renderer.sharedMaterial, material);
        renderer.material = material;
      }
      else
      {
        renderer.material = this.materials[renderer.sharedMaterial];
      }
      // After the assignment above, sharedMaterial is the copy, so the original asset is not
      // modified.
      renderer.sharedMaterial.SetColor("_AmbientColor", this.realtimeAmbientLight);
    }
  }
}
