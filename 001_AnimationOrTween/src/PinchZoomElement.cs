/*
 * Forwards press and drag events from a serialized UI event listener to a parent PinchZoom. That
 * parent must be supplied through Initialize before events arrive; until then each event only logs
 * an error.
 */
using UnityEngine;

public sealed class PinchZoomElement : MonoBehaviour
{
    [SerializeField] private UIEventListener eventListener;
    private PinchZoom pinchZoom;

    public void Initialize(PinchZoom parent)
    {
        pinchZoom = parent;
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps a disabled element from forwarding
    /// events.
    /// </summary>
    private void OnEnable()
    {
        eventListener.onPress += Pressed;
        eventListener.onDrag += Dragged;
    }

    private void OnDisable()
    {
        eventListener.onPress -= Pressed;
        eventListener.onDrag -= Dragged;
    }

    private void Pressed(GameObject go, bool isDown)
    {
        if (pinchZoom == null)
        {
            Debug.LogError("Uninitialized PinchZoom Element");
            return;
        }

        pinchZoom.Press(isDown);
    }

    private void Dragged(GameObject go, Vector2 delta)
    {
        if (pinchZoom == null)
        {
            Debug.LogError("Uninitialized PinchZoom Element");
            return;
        }

        pinchZoom.Drag(delta);
    }
}
