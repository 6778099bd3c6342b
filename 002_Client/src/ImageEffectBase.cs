using UnityEngine;

[RequireComponent (typeof(Camera))]
[AddComponentMenu ("")]
public class ImageEffectBase : MonoBehaviour
{
	
	/// <summary>
	/// Gets or sets the shader.
	/// </summary>
	public Shader shader;
	
    private Material m_Material;
    
    // Called when start
    protected virtual void Start ()
    {
        // Disable if we don't support image effects
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }

        // Disable the image effect if the shader can't
        // run on the users graphics card
        if (!shader || !shader.isSupported)
            enabled = false;
    }

	#region Properties
	/// <summary>
	/// Returns the material instance using the shader.
	/// </summary>
	/// <value>The material in use.</value>
    protected Material material
    {
        get
        {
            // Built on first use. Start has already disabled the component when the shader is
            // missing or unsupported.
            if (m_Material == null)
            {
                m_Material = new Material(shader);
                // HideAndDontSave keeps the material out of the scene and saved data, so OnDisable
                // must destroy it.
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material;
        }
    }
    #endregion
    
    // Called when need to destroy the material
    protected virtual void OnDisable()
    {
        if (m_Material)
        {
            // Afterwards m_Material compares equal to null, so the getter rebuilds it on
            // re-enable.
            DestroyImmediate(m_Material);
        }
    }
}
