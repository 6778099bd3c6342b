/// <summary>
/// Draws a Unity immediate-mode GUI with two labels and a button that opens a documentation web
/// page.
/// </summary>
public class SampleInfo : UnityEngine.MonoBehaviour
{
	void OnGUI ()
	{
		UnityEngine.GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
		// The labels and button inside this pair sit on one row, so the Begin and End calls must
		// stay matched.
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
		// Button returns true only on the click event, so the page opens once per click.
		if(UnityEngine.GUILayout.Button("http://itween.pixelplacement.com"))
			UnityEngine.Application.OpenURL("http://itween.pixelplacement.com");
		UnityEngine.GUILayout.EndHorizontal();
	}
}
