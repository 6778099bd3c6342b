// Replaces NGUI: UIAnchor, which places its object at a side of the screen, plus relative and pixel offsets.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public Side side = Side.Center;
    /// <summary>Offset as a fraction of the screen's size.</summary>
    public Vector2 relativeOffset = Vector2.zero;
    public Vector2 pixelOffset = Vector2.zero;

    Camera uiCamera;

    /// <summary>Places the object once, when it starts; ForceUpdate places it again.</summary>
    void Start()
    {
        uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        ForceUpdate();
    }

    /// <summary>
    /// Places the object now at its side of the screen: through the camera if there is one, else
    /// with the screen centred on the parent.
    /// </summary>
    public void ForceUpdate()
    {
        Transform t = transform;
        Vector2 f = SideFactor(side);
        Vector2 screen = new Vector2(Screen.width, Screen.height);
        Vector2 v = new Vector2((f.x + relativeOffset.x) * screen.x + pixelOffset.x, (f.y + relativeOffset.y) * screen.y + pixelOffset.y);
        if (uiCamera != null)
        {
            float z = uiCamera.WorldToScreenPoint(t.position).z;
            Vector3 world = uiCamera.ScreenToWorldPoint(new Vector3(v.x, v.y, z));
            t.position = new Vector3(world.x, world.y, t.position.z);
        }
        else
        {
            t.localPosition = new Vector3(v.x - screen.x * 0.5f, v.y - screen.y * 0.5f, t.localPosition.z);
        }
    }

    static Vector2 SideFactor(Side s)
    {
        float x = (s == Side.BottomLeft || s == Side.Left || s == Side.TopLeft) ? 0f : (s == Side.BottomRight || s == Side.Right || s == Side.TopRight) ? 1f : 0.5f;
        float y = (s == Side.BottomLeft || s == Side.Bottom || s == Side.BottomRight) ? 0f : (s == Side.TopLeft || s == Side.Top || s == Side.TopRight) ? 1f : 0.5f;
        return new Vector2(x, y);
    }
}
