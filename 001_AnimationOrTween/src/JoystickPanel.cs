/*
 * Draws an on-screen joystick driven by the game's input controller. The whole panel moves to
 * where the joystick is placed, and the nub is offset inside the background by the current input
 * direction. Awake subscribes to the four input events and OnDestroyNGPanel unsubscribes from
 * them. Start reports the joystick size to the controller and computes on-screen bounds, which
 * CalculateOrigin uses to clamp a proposed joystick centre.
 */
using UnityEngine;
using System;

public class JoystickPanel : NGPanel
{
    [SerializeField] private UISprite joystickBackground;
    [SerializeField] private UISprite joystickNub;

    private UIPanel cachedPanel;
    private Transform cachedTransform;

    private Vector2 minPosition;
    private Vector2 maxPosition;


    /// <summary>
    /// Radius and Range are both half the background height, in panel units.
    /// </summary>
    private float Radius { get { return joystickBackground.height * .5f; } }
    private float Range { get { return joystickBackground.height * .5f; } }  


    void Awake()
    {
        if (GameController.Instance != null && GameController.Instance.InputController != null)
        {
            GameController.Instance.InputController.JoystickMoveBeganAction += OnInputBegin;
            GameController.Instance.InputController.JoystickMoveUpdateAction += OnInputMove;
            GameController.Instance.InputController.JoystickMoveEndedAction += OnInputEnd;
            GameController.Instance.InputController.JoystickMovedAction += OnJoystickMoved;
        }
        else
        {
            Debug.LogWarning("No InputController, failed to register input events", this);
        }



        cachedTransform = transform;
    }

    void Start()
    {
        if (GameController.Instance.InputController.JoystickRadiusSet != null)
        {
            GameController.Instance.InputController.JoystickRadiusSet(Radius);
            GameController.Instance.InputController.JoystickRangeSet(Range);
        }

        SetVisualsEnabled(InputController.AreDynamicJoystickVisualsEnabled);

        cachedPanel = NGUITools.FindInParents<UIPanel>(gameObject);

        // Converts the background size from panel units to screen pixels; for example, a
        // 1920-pixel screen, a 960-unit panel and a 200-unit background give 400 pixels.
        float scaleX = Screen.width / cachedPanel.width * joystickBackground.width;
        float scaleY = Screen.height / cachedPanel.height * joystickBackground.height;

        // Half-size insets keep the whole background on screen; with 400 pixels, x is clamped to
        // the range 200 through 1720.
        minPosition = new Vector2(scaleX * .5f, scaleY * .5f);
        maxPosition = new Vector2(Screen.width - minPosition.x, Screen.height - minPosition.y);
    }

    protected override void OnDestroyNGPanel()
    {
        base.OnDestroyNGPanel();
        if (GameController.Instance.InputController != null)
        {
            GameController.Instance.InputController.JoystickMoveBeganAction -= OnInputBegin;
            GameController.Instance.InputController.JoystickMoveUpdateAction -= OnInputMove;
            GameController.Instance.InputController.JoystickMoveEndedAction -= OnInputEnd;
            GameController.Instance.InputController.JoystickMovedAction -= OnJoystickMoved;
        }
        else
        {
            Debug.LogWarning("No InputController, failed to unregister input events", this);
        }
    }

    void OnInputBegin(Vector3 position)
    {
    }

    void OnInputMove(Vector3 position)
    {
        // Input x and z map to the nub's x and y, both negated, scaled by Range and divided by the
        // panel's x scale. For example, (0.5, 0, -1) with Range 100 and scale 1 puts the nub at
        // (-50, 100).
        Vector3 pos = new Vector3(-position.x, -position.z, 0);
        Vector3 newJoystickPosition = pos * Range;

        newJoystickPosition /= transform.localScale.x;
        joystickNub.transform.localPosition = newJoystickPosition;
    }

    void OnInputEnd()
    {
        joystickNub.transform.localPosition = Vector3.zero;
    }

    void OnJoystickMoved(Vector3 position)
    {
        if (this != null && gameObject != null && cachedPanel != null)
        {
            // Screen pixels are converted to panel units; for example, x 400 on a 1920-pixel
            // screen with a 960-unit panel gives 200.
            int pixelsX = Mathf.RoundToInt(((float)position.x / Screen.width) * cachedPanel.width);
            int pixelsY = Mathf.RoundToInt(((float)position.y / Screen.height) * cachedPanel.height);

            cachedTransform.localPosition = new Vector3(pixelsX, pixelsY, 0);
        }
    }

    public void SetVisualsEnabled(bool value)
    {
        joystickBackground.enabled = value;
        joystickNub.enabled = value;
    }

    public Vector3 CalculateOrigin(Vector3 position)
    {
        // Until Start has cached the panel, the position passes through unclamped.
        if (cachedPanel == null || cachedTransform == null)
        {
            return position;
        }

        return Vector3.Min(maxPosition, Vector3.Max(minPosition, position));
    }
}
