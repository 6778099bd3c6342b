/*
 * Highlights an object by swapping the shader of every material under it for a highlighted variant
 * while Visible is true, then puts the recorded originals back when it turns false. Two lazily
 * built static maps, shared by all instances, drive the swap: one maps source shader names to
 * highlighted variants, and one maps legacy shader names to current ones. PushReplacementShaders
 * first runs FixInvalidShaders, which upgrades legacy shaders, and then records each material's
 * shader before replacing it. RestoreOriginalShaders replays those recorded shaders and clears the
 * record.
 */
using System.Collections.Generic;
using UnityEngine;

public class HoverOutliner :  MonoBehaviour
{
	private static Dictionary<string, Shader> ReplacementShaders
	{
		get
		{
			// Built on first use and kept for the process; Shader.Find returns null for a shader
			// that cannot be found, and such entries then count as having no variant.
			if ( _ReplacementShaders == null )
			{
				_ReplacementShaders = new Dictionary<string, Shader>();
				_ReplacementShaders.Add(  "Custom/UNLIT Fake Ambient", Shader.Find( "Custom/UNLIT Fake Ambient Highlighted" ) );
				_ReplacementShaders.Add(  "Custom/VertexLit ShowThrough", Shader.Find( "Custom/VertexLit ShowThrough Highlighted" ) );
				// Plain Diffuse has no variant of its own and borrows the ShowThrough highlight.
				_ReplacementShaders.Add(  "Diffuse", Shader.Find( "Custom/VertexLit ShowThrough Highlighted" ) );
				_ReplacementShaders.Add(  "Custom/Masked Tint ShowThrough", Shader.Find( "Custom/Masked Tint ShowThrough Highlighted" ) );
				_ReplacementShaders.Add(  "Custom/Diffuse Sphere Add ShowThrough", Shader.Find( "Custom/Diffuse Sphere Add ShowThrough Highlighted" ) );
				_ReplacementShaders.Add(  "Custom/Diffuse Sphere Add UNLIT ShowThrough", Shader.Find( "Custom/Diffuse Sphere Add UNLIT ShowThrough Highlighted" ) );
				_ReplacementShaders.Add(  "Custom/Diffuse Sphere Add UNLIT EXTRA ShowThrough", Shader.Find( "Custom/Diffuse Sphere Add UNLIT EXTRA ShowThrough Highlighted" ) );
			}
			return _ReplacementShaders;
		}
	}

	private static Dictionary<string, Shader> ObsoleteShaderReplacement
	{
		get
		{
			if ( _ObsoleteShaderReplacement == null )
			{
				var vertexLit = Shader.Find ("Custom/VertexLit ShowThrough");
				_ObsoleteShaderReplacement = new Dictionary<string, Shader>() {
					{ "Unlit/Texture", vertexLit },
					{ "Custom/Diffuse with Outline", vertexLit },
					{ "Custom/VertexLit ShowThrough Highlighted", vertexLit },
					{ "Mobile/Unlit (Supports Lightmap)", vertexLit },
					{ "Custom/Masked Tint", Shader.Find ("Custom/Masked Tint ShowThrough") },
					{ "Custom/Masked Tint Alpha", Shader.Find ("Custom/Masked Tint ShowThrough") },
				};
			}
			return _ObsoleteShaderReplacement;
		}
	}
	
	private bool visible;

	//If true, the highlighting is on for this hero
	public bool Visible
	{
		get { return visible; }
		set
		{
			// Without this guard a second push would record highlighted shaders as originals, and
			// Add would throw for materials already recorded.
			if ( visible == value ) {
				//no change
				return;
			}
			visible = value;
			if ( value )
			{
				PushReplacementShaders();
			}
			else
			{
				RestoreOriginalShaders();
			}
		}
	}
	
	//List of old shaders so we can put them back properly
	private Dictionary< Material, Shader > shadersToRestore;
	
	//Keep this static so they can be shared amongst everything that might use it,
	//its constant overhead is is minor anyway.
	private static Dictionary< string, Shader > _ReplacementShaders;
	private static Dictionary< string, Shader > _ObsoleteShaderReplacement;

	
	private void FixInvalidShaders()
	{
		// Renderer.materials hands back per-renderer material instances, so these shader changes
		// affect only this object's renderers.
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach ( Renderer r in renderers )
        {
            // Particle renderers are left untouched by both the fix-up and the highlight.
            if (r is ParticleRenderer || r is ParticleSystemRenderer)
            {
                continue;
            }
            foreach ( Material m in r.materials )
			{
                if (m == null)
                {
                    continue;
                }

				if ( !ReplacementShaders.ContainsKey( m.shader.name ) )
				{
					//look for an obsolete one to fix
					Shader obsoleteReplacement;
					ObsoleteShaderReplacement.TryGetValue( m.shader.name, out obsoleteReplacement );
					if ( obsoleteReplacement != null )
					{
						Debug.LogWarning( "Material " + m.name + " using an obsolete shader (" + m.shader.name + "), switching to fallback " + obsoleteReplacement.name, r );
						// This change is permanent and is not recorded, so a later restore returns
						// the fallback shader, not the legacy one.
						m.shader = obsoleteReplacement;
					}
					else
					{
						Debug.LogWarning( "Material " + m.name + " using a shader (" + m.shader.name + ") that doesn't have a hoverable equivalent and no fallback shader was defined in code, fix this!", r );
					}
				}
			}		
		}
	}
	

	private void RestoreOriginalShaders()
	{
		// Nothing has been pushed yet, so there is nothing to put back.
		if ( shadersToRestore == null ) { return; }
		foreach( var kv in shadersToRestore )
		{
			kv.Key.shader = kv.Value;
		}
		// Clearing lets the next push record fresh originals without duplicate-key failures.
		shadersToRestore.Clear();
	}

		
	//save up all the valid shaders that could be for the renderer, and cache them to iterate through when the
	// renderer becomes invisible again
	private void PushReplacementShaders()
	{
		FixInvalidShaders();
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach ( Renderer r in renderers )
		{
            if (r is ParticleRenderer || r is ParticleSystemRenderer)
            {
                continue;
            }
            foreach (Material m in r.materials)
            {
                if (m == null || m.shader == null)
                {
                    continue;
                }
                Shader newShader;
                // Runs after FixInvalidShaders, so upgraded legacy materials find their
                // highlighted variant here.
                ReplacementShaders.TryGetValue(m.shader.name, out newShader);

                if (newShader == null)
                {
                    Debug.LogWarning("Couldn't find a suitable highlight shader for source shader " + m.shader.name, r);
                    //use the fallback shader
                    newShader = Shader.Find("Custom/VertexLit ShowThrough");
                    // When even the fallback cannot be found, the material keeps its shader and is
                    // not recorded, so a restore leaves it alone.
                    if (newShader == null)
                    {
                        continue;
                    }
                }

                if (shadersToRestore == null)
                {
                    shadersToRestore = new Dictionary<Material, Shader>();
                }
                // The original is recorded before the swap, so RestoreOriginalShaders can undo
                // exactly the materials changed here.
                shadersToRestore.Add(m, m.shader);

                m.shader = newShader;
            }			
		}
	}
}
