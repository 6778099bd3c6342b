// Replaces NGUI: UICamera, the event system of the UI. Headless, nothing is raycast: it holds the current touch, the hovered and selected objects, and sends events by SendMessage when told to (Notify, Click).
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    /// <summary>
    /// State of one mouse button or finger.
    /// </summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
    }

    public static List<UICamera> list = new List<UICamera>();

    /// <summary>The touch being processed and its id (-1 is the left mouse button).</summary>
    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -1;

    public static GameObject hoveredObject;

    public bool allowMultiTouch = true;

    static GameObject selected;
    static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();

    Camera ownCamera;

    public Camera cachedCamera
    {
        get
        {
            if (ownCamera == null)
            {
                ownCamera = GetComponent<Camera>();
            }
            return ownCamera;
        }
    }

    /// <summary>The camera of the first enabled UICamera.</summary>
    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera cam in list)
            {
                if (cam != null && cam.enabled)
                {
                    return cam.cachedCamera;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The object that has the selection (an input being typed in, a popup that is open).
    /// Setting it sends OnSelect(false) to the old object and OnSelect(true) to the new one.
    /// </summary>
    public static GameObject selectedObject
    {
        get { return selected; }
        set
        {
            if (selected == value)
            {
                return;
            }
            GameObject old = selected;
            selected = value;
            if (old != null)
            {
                Notify(old, "OnSelect", false);
            }
            if (value != null && selected == value)
            {
                Notify(value, "OnSelect", true);
            }
        }
    }

    /// <summary>
    /// The state of the touch with this id, created on first use.
    /// </summary>
    public static MouseOrTouch GetTouch(int id)
    {
        MouseOrTouch touch;
        if (!touches.TryGetValue(id, out touch))
        {
            touch = new MouseOrTouch();
            touches.Add(id, touch);
        }
        return touch;
    }

    /// <summary>
    /// Sends the event to the object by SendMessage, if it is active, as NGUI sends every event.
    /// </summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (NGUITools.GetActive(go))
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Stand-in helper for the start and the tests: what a tap on the object sends, in NGUI's
    /// order: hover, OnPress(true), selection, OnPress(false), OnClick.
    /// </summary>
    public static void Click(GameObject go)
    {
        currentTouchID = -1;
        currentTouch = GetTouch(-1);
        currentTouch.delta = Vector2.zero;
        hoveredObject = go;
        Notify(go, "OnPress", true);
        selectedObject = go;
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
    }

    /// <summary>
    /// The back key releases the selection (an open keyboard or popup), as a tap elsewhere would.
    /// </summary>
    public static void OnAndroidBackButtonPressed()
    {
        selectedObject = null;
    }

    void Awake()
    {
        if (GetComponent<Camera>() == null)
        {
            gameObject.AddComponent<Camera>();
        }
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }
}
