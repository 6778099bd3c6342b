// Replaces NGUI: UIStretch, which sizes its widget to a share of the screen or of a container widget, as its prefab sets it. No prefab is loaded here and the game's code sets no share, so the widget keeps its size.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
    /// <summary>The camera the screen is measured with.</summary>
    public Camera uiCamera;
}
