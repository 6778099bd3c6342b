using UnityEngine;
using Photon.MmoDemo.Client;
using System;
using Photon.MmoDemo.Common;

/// <summary>
/// Debug input: keyboard axes act as joystick moves, the left mouse button acts as a touch, and
/// number keys 1 to 4 cast abilities in slots A to D.
/// </summary>
public sealed class DebugJoystickInputHandler : InputHandler
{
    private bool usingKeyboard;
    private Vector3 joystickOrigin;
    private Rect joystickHitbox;
    private Rect joystickPlacementRect;
    private float? joystickRadius;
    private float? joystickRange;
    private bool dynamicJoystickEnabled;
    private bool testedForJoystick;
    private bool testedForActor;

    public DebugJoystickInputHandler(InputController inputController, Rect joystickPlacementRect) : base(inputController)
    {
        inputController.SetPausedAction += SetPaused;
        // The placement rectangle is given as screen fractions and converted to pixels here, using
        // the screen size at construction time.
        this.joystickPlacementRect = new Rect(joystickPlacementRect.x * Screen.width, joystickPlacementRect.y * Screen.height, joystickPlacementRect.width * Screen.width, joystickPlacementRect.height * Screen.height);
        SetDynamicJoystick(InputController.IsDynamicJoystickEnabled);
        inputController.JoystickRadiusSet += OnJoystickRadiusSet;
        inputController.JoystickRangeSet += OnJoystickRangeSet;
    }

    private void OnJoystickRadiusSet(float radius)
    {
        // The radius arrives in NGUI units and is stored in screen pixels.
        joystickRadius = radius*Util.NGUIToScreenPixelRatio();
        SetDynamicJoystick(InputController.IsDynamicJoystickEnabled);
    }

    private void OnJoystickRangeSet(float range)
    {
        joystickRange = range*Util.NGUIToScreenPixelRatio();
    }

    private void SetPaused()
    {
        // Clearing the press start drops any press in progress, so no end or click event fires for
        // it.
        pressDownTime = null;
    }
    
    public override void Update()
    {
        var dynJoystick = InputController.IsDynamicJoystickEnabled;
        if (dynJoystick != dynamicJoystickEnabled)
        {
            dynamicJoystickEnabled = dynJoystick;
            SetDynamicJoystick(dynJoystick);
        }
        inputPosition = null;

        float vertical = Input.GetAxis("Vertical-Keyboard");
        float horizontal = Input.GetAxis("Horizontal-Keyboard");

        if(vertical != 0 || horizontal != 0)
        {
            // Both axes are negated, which matches the mirroring in GetNormalizedPosition.
            var movement = new Vector3(-horizontal, 0f, -vertical);
            // The first keyboard frame sends a move-began event, later frames send updates, and
            // releasing the keys sends a single move-ended event.
            if(!usingKeyboard)
            {
                usingKeyboard = true;
                if(inputController.JoystickMoveBeganAction != null)
                {
                    inputController.JoystickMoveBeganAction(movement);
                }
            }
            else
            {
                if(inputController.JoystickMoveUpdateAction != null)
                {
                    inputController.JoystickMoveUpdateAction(movement);
                }
            }
        }
        else
        {
            if(usingKeyboard)
            {
                usingKeyboard = false;
                if(inputController.JoystickMoveEndedAction != null)
                {
                    inputController.JoystickMoveEndedAction();
                }
            }
        }

        UpdateMouseInput();
        UpdateDebugSpellCasting();
    }

    private void UpdateDebugSpellCasting()
    {
        if(Input.GetKeyDown(KeyCode.Alpha1))
        {
            TouchInputHandler.TryCastSpellForSlot(AbilitySlot.A);
        }

        if(Input.GetKeyDown(KeyCode.Alpha2))
        {
            TouchInputHandler.TryCastSpellForSlot(AbilitySlot.B);
        }

        if(Input.GetKeyDown(KeyCode.Alpha3))
        {
            TouchInputHandler.TryCastSpellForSlot(AbilitySlot.C);
        }

        if(Input.GetKeyDown(KeyCode.Alpha4))
        {
            TouchInputHandler.TryCastSpellForSlot(AbilitySlot.D);
        }

    }
    
    public void UpdateMouseInput()
    {
        inputPosition = null;
        if(pressDownTime == null)
        {
            if(Input.GetMouseButtonDown(0))
            {
                firedInputDownAction = false;
                pressDownTime = Time.time;
                pressedInGUI = inputController.DidPressInGUI(Input.mousePosition);
                if(inputController.TouchBegan != null)
                {
                    inputController.TouchBegan(Input.mousePosition);
                }
            }
        }
        else
        {
            float pressTime = GetInputPressTime();

            inputPosition = Input.mousePosition;
            // Also checks whether the button is still held, so a release missed between frames
            // still ends the press.
            if(Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0))
            {
                if(inputController.TouchEnded != null)
                {
                    inputController.TouchEnded(inputPosition.Value);
                }
                if(!pressedInGUI)
                {
                    // A release within 0.15 seconds counts as a click. A longer press ends as a
                    // press.
                    if(pressTime <= 0.15f && inputController.InputClickedAction != null)
                    {
                        inputController.InputClickedAction(inputPosition.Value);
                    }
                    else
                    {
                        if(inputController.InputPressEndedAction != null)
                        {
                            inputController.InputPressEndedAction(inputPosition.Value);
                        }
                    }
                }
                pressDownTime = null;
            }
            else
            {
                // Presses that started on the GUI never become world presses, but they still
                // report touch-held.
                if(!pressedInGUI && pressTime > 0.15f)
                {
                    if(!firedInputDownAction)
                    {
                        firedInputDownAction = true;
                        if(inputController.InputPressBeganAction != null)
                        {
                            inputController.InputPressBeganAction(inputPosition.Value);
                        }
                    }
                    else
                    {
                        if(inputController.InputPressUpdateAction != null)
                        {
                            inputController.InputPressUpdateAction(inputPosition.Value);
                        }
                    }
                    if(inputController.TouchHeld != null)
                    {
                        inputController.TouchHeld(inputPosition.Value);
                    }
                }
                else
                {
                    if(inputController.TouchHeld != null)
                    {
                        inputController.TouchHeld(inputPosition.Value);
                    }
                }
            }
        }
    }

    public void UpdateMouseInputUsingJoystickPanel()
    {
        if(GameController.Instance.UIManager.HUD != null)
        {
            if(!GameController.Instance.UIManager.HUD.JoystickPanel.gameObject.activeSelf)
            {
                GameController.Instance.UIManager.HUD.JoystickPanel.gameObject.SetActive(true);
            }
        }

        inputPosition = null;
        if(pressDownTime == null)
        {
            if(Input.GetMouseButtonDown(0))
            {
                firedInputDownAction = false;
                pressDownTime = Time.time;
                pressedInGUI = inputController.DidPressInGUI(Input.mousePosition);
                if(inputController.TouchBegan != null)
                {
                    inputController.TouchBegan(Input.mousePosition);
                }
                testedForJoystick = false;
                // Over an actor, the first 0.15 seconds are held back so a quick tap can count as
                // a click rather than a joystick move.
                var actor = InputController.GetActorAtPosition(Input.mousePosition);
                testedForActor = actor != null;
            }
        }
        else
        {
            float pressTime = GetInputPressTime();

            inputPosition = Input.mousePosition;
            if(Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0))
            {
                if(inputController.TouchEnded != null)
                {
                    inputController.TouchEnded(inputPosition.Value);
                }
                if(!pressedInGUI)
                {
                    if(pressTime <= 0.15f && inputController.InputClickedAction != null)
                    {
                        inputController.InputClickedAction(inputPosition.Value);
                    }
                    else
                    {
                        if(inputController.JoystickMoveEndedAction != null)
                        {
                            inputController.JoystickMoveEndedAction();
                        }
                    }
                }
                pressDownTime = null;
            }
            else
            {
                if(inputController.TouchHeld != null)
                {
                    inputController.TouchHeld(inputPosition.Value);
                }
                if(pressTime < 0.15f && testedForActor)
                {
                    return;
                }

                if(!testedForJoystick)
                {
                    testedForJoystick = true;
                    // A press outside the hitbox keeps the previous origin but still begins a
                    // joystick move.
                    if(InPlacementBounds(inputPosition.Value))
                    {
                        if(GameController.Instance.UIManager.HUD == null)
                        {
                            joystickOrigin = inputPosition.Value;
                        }
                        else
                        {
                            joystickOrigin = GameController.Instance.UIManager.HUD.JoystickPanel.CalculateOrigin(inputPosition.Value);
                        }

                        if(inputController.JoystickMovedAction != null)
                        {
                            inputController.JoystickMovedAction(joystickOrigin);
                        }
                    }

                    if(inputController.JoystickMoveBeganAction != null)
                    {
                        inputController.JoystickMoveBeganAction(Vector3.zero);
                    }
                }

                if(inputController.JoystickMoveUpdateAction != null)
                {
                    inputController.JoystickMoveUpdateAction(GetNormalizedPosition(inputPosition.Value));
                }
            }
        }
    }

    Vector3 GetNormalizedPosition(Vector3 position)
    {
        if(joystickRange == null)
        {
            Debug.LogWarning("Cannot get joystick position before joystick UI is initialized");
            return Vector3.zero;
        }
        Vector3 p = position - joystickOrigin;
        var threeDimensionalMove = new Vector3(-p.x, 0, -p.y);
        // Past the range the vector is clipped to length 1. Inside it scales linearly, so with a
        // range of 100 an offset of 50 gives 0.5.
        if(threeDimensionalMove.sqrMagnitude > joystickRange.Value*joystickRange.Value)
        {
            threeDimensionalMove = threeDimensionalMove.normalized;
        }
        else
        {
            threeDimensionalMove = threeDimensionalMove / joystickRange.Value;
        }

        return threeDimensionalMove;
    }

    public void SetDynamicJoystick(bool enabled)
    {
        dynamicJoystickEnabled = enabled;
        // A fixed joystick sits at its radius from the bottom-left corner, with its hitbox
        // covering that circle's bounding square.
        joystickOrigin = joystickRadius != null ? new Vector3(joystickRadius.Value, joystickRadius.Value, 0) : Vector3.zero;
        if(dynamicJoystickEnabled)
        {
            joystickHitbox = joystickPlacementRect;
        }
        else
        {
            // Before the radius is known, the hitbox is empty and no press can start a joystick.
            joystickHitbox = joystickRadius != null ? new Rect(0f, 0f, joystickRadius.Value*2, joystickRadius.Value*2) : new Rect(0f, 0f, 0f, 0f);
            if(inputController.JoystickMovedAction != null)
            {
                inputController.JoystickMovedAction(joystickOrigin);
            }
        }
    }

    public bool InPlacementBounds(Vector3 screenCoords)
    {
        return joystickHitbox.Contains(screenCoords);
    }
}
