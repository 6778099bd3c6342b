/*
 * Turns off fog and forces white ambient light only while this camera renders, saving the scene
 * settings first and restoring them after.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorCamera : MonoBehaviour {
	private bool wasFogEnabled;
	private Color ambientLight;

	private void OnPreRender()
	{
		wasFogEnabled = RenderSettings.fog;
		ambientLight = RenderSettings.ambientLight;

		RenderSettings.fog = false;
		RenderSettings.ambientLight = Color.white;
	}

	private void OnPostRender()
	{
		RenderSettings.fog = wasFogEnabled;
		RenderSettings.ambientLight = ambientLight;
	}
}
