using System;
using UnityEngine;

/// <summary>
/// Spins the model about the vertical axis while the player drags across the screen.
/// </summary>
public class GachaVisualizerModelController : MonoBehaviour 
{
    [HideInInspector]
    public GameObject model;

    [SerializeField]
    private float dragSensitivity = 1f;

    [SerializeField]
    private float degreesPerSecond = 1f;

    private InputController input;
    private Camera nguiCam;
    private Vector3 previousViewportPoint = Vector3.zero;

    private bool validTouch;
    
    public void InitWithModel(GameObject model)
    {
        if (model == null) throw new ArgumentNullException("model");
        // Without a GameController there is no UI camera or input, so spinning is turned off and
        // the model is never assigned.
        if (GameController.Instance != null)
        {
            nguiCam = GameController.Instance.UIManager.GetComponentInChildren<Camera>();
            enabled = true;
        }
        else
        {
            Debug.LogWarning("no game controller -- disabling model spinning", this);
            enabled = false;
            return;
        }

        this.model = model;
    }
                
    void OnEnable()
    {
        validTouch = false;
        if (input == null)
        {
            // The input controller is created once and kept across enable and disable cycles, so
            // each enable adds handlers to the same instance.
            input = new InputController(GameController.Instance);
        }
        input.TouchBegan += OnTouchBegan;
        input.TouchHeld += OnTouchHeld;
        // Touch end uses the held handler, so the last bit of movement before release still
        // rotates the model.
        input.TouchEnded += OnTouchHeld;
    }
    
    void OnDisable()
    {
        input.TouchBegan -= OnTouchBegan;
        input.TouchHeld -= OnTouchHeld;
        input.TouchEnded -= OnTouchHeld;
    }
    
    private void Update()
    {
        if (!enabled || model == null)
        {
            return;
        }
        input.Update();
    }
    
    private void OnTouchBegan(Vector3 inputPos)
    {
        // The touch is checked once when it begins. A drag that began while invalid is ignored
        // until the next touch.
        validTouch = enabled && model != null;
        if (!validTouch)
        {
            return;
        }

        previousViewportPoint = nguiCam.ScreenToViewportPoint(inputPos);
    }

    private void OnTouchHeld(Vector3 inputPos)
    {
        if (!validTouch)
        {
            return;
        }

        var currViewportPoint = nguiCam.ScreenToViewportPoint(inputPos);
        var posDelta = currViewportPoint - previousViewportPoint;
        // Dragging right turns the model in the negative direction. A drag across the whole screen
        // width gives a delta of 1.
        var xRotation = - (posDelta.x * dragSensitivity);
        model.transform.Rotate(new Vector3(0f, xRotation * degreesPerSecond * Time.deltaTime, 0f));
        previousViewportPoint = currViewportPoint;
    }
}
