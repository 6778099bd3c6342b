// Replaces NGUI: UIStretch, which sizes its widget to a fraction of the screen or of a container widget.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
    public enum Style
    {
        None,
        Horizontal,
        Vertical,
        Both,
        BasedOnHeight,
    }

    /// <summary>Kept for the screen case; headless the screen size is used directly.</summary>
    public Camera uiCamera;
    public GameObject container;
    public Style style = Style.None;
    public bool runOnlyOnce = true;
    public Vector2 relativeSize = Vector2.one;
    public Vector2 borderPadding = Vector2.zero;

    void Start()
    {
        Update();
    }

    void Update()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (style != Style.None && widget != null)
        {
            Vector2 size = new Vector2(Screen.width, Screen.height);
            UIRect rect = container != null ? container.GetComponent<UIRect>() : null;
            if (rect != null)
            {
                Vector3[] c = rect.worldCorners;
                Transform parent = transform.parent;
                Vector3 a = parent != null ? parent.InverseTransformPoint(c[0]) : c[0];
                Vector3 b = parent != null ? parent.InverseTransformPoint(c[2]) : c[2];
                size = new Vector2(b.x - a.x, b.y - a.y);
            }
            int w = Mathf.RoundToInt(size.x * relativeSize.x - borderPadding.x * 2f);
            int h = Mathf.RoundToInt(size.y * relativeSize.y - borderPadding.y * 2f);
            if (style == Style.BasedOnHeight)
            {
                w = Mathf.RoundToInt(size.y * relativeSize.x - borderPadding.x * 2f);
            }
            if (style == Style.Horizontal)
            {
                widget.width = w;
            }
            else if (style == Style.Vertical)
            {
                widget.height = h;
            }
            else
            {
                widget.SetDimensions(w, h);
            }
        }
        if (runOnlyOnce && Application.isPlaying)
        {
            enabled = false;
        }
    }
}
