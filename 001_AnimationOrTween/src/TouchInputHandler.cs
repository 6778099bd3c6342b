using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Touch-based input handler. Handles all interaction on touch surfaces.
/// </summary>
public sealed class TouchInputHandler : InputHandler
{
    /// <summary>
    /// Determines how often we check for physical input devices. The reason we do it on an interval
    /// and not just poll every update is because Input.GetJoystickNames() produces GC allocations
    /// so polling it every frame produces a substantial amount of garbage.
    /// </summary>
    const float timeBetweenControllerDetectionChecks = 1f;

    #region Touch Structs
    /// <summary>
    /// Per-finger state recorded when a touch begins and read on later phases of the same finger,
    /// keyed by fingerId in the touches dictionary.
    /// </summary>
    private struct TouchInfo
    {
        public float beginTime;
        public bool inGUI;
        public bool testedForJoystick;
        public bool testedForActor;

        public bool IsWithinClickThreshold()
        {
            // A touch counts as a tap only if it lasted at most 0.15 seconds; longer touches fall
            // through to joystick handling.
            return Time.time - this.beginTime <= 0.15f;
        }
    }

    #endregion

    #region Private members.

    /// <summary>
    /// The touch id associated with the virtual joystick.
    /// </summary>
    private int? joystickTouchId;

    /// <summary>
    /// The initial touch origin of the virtual joystick.
    /// </summary>
    private Vector3 joystickOrigin;

    /// <summary>
    /// The screen boundaries of the virtual joystick hit-box.
    /// </summary>
    private Rect joystickHitbox;

    /// <summary>
    /// The screen boundaries for the virtual joystick behavior. If the joystick origin is within
    /// these boundaries, the joystick will activate.
    /// </summary>
    private Rect joystickPlacementRect;

    /// <summary>
    /// The radius of the toystick.
    /// </summary>
    private float? joystickRadius;

    /// <summary>
    /// The maximum distance a joystick can be pulled from its origin point.
    /// </summary>
    private float? joystickRange;

    /// <summary>
    /// Whether or not the joystick is dynamically positioned.
    /// </summary>
    private bool dynamicJoystick;

    /// <summary>
    /// Represents all touches on the screen.
    /// </summary>
    private Dictionary<int, TouchInfo> touches = new Dictionary<int, TouchInfo>();

    /// <summary>
    /// A boolean to determine whether we're currently conected to a physical controller.
    /// </summary>
    private bool controllerDetected = false;

    /// <summary>
    /// Whether the input handler is currently sending joystick move events.
    /// </summary>
    private bool isMovingWithJoystick = false;

    /// <summary>
    /// Tracks time since last physical controller detection check.
    /// </summary>
    private float timeSinceControllerDetection = 0;

    #endregion

    /// <summary>
    /// Initialize a new instance of the <see cref="TouchInputHandler"/> class.
    /// </summary>
    /// <param name="inputController">InputController which created this instance.</param>
    /// <param name="joystickPlacementRect">The coordinates of the joystick placement grid.</param>
    public TouchInputHandler(InputController inputController, Rect joystickPlacementRect)
        : base(inputController)
    {
        // Translate the coordinates to pixels.
        this.joystickPlacementRect = new Rect(
            joystickPlacementRect.x * Screen.width,
            joystickPlacementRect.y * Screen.height,
            joystickPlacementRect.width * Screen.width,
            joystickPlacementRect.height * Screen.height);

        // Runs before the radius and range callbacks are hooked up, so joystickRadius is still
        // null here; the origin becomes zero and a fixed hitbox is empty until a radius arrives.
        this.SetDynamicJoystick(InputController.IsDynamicJoystickEnabled);

        inputController.SetPausedAction += this.SetPaused;

        inputController.JoystickRadiusSet += this.OnJoystickRadiusSet;
        inputController.JoystickRangeSet += this.OnJoystickRangeSet;
    }

    /// <summary>
    /// Callback for joystick radius being set.
    /// </summary>
    /// <param name="radius">The radius.</param>
    private void OnJoystickRadiusSet(float radius)
    {
        // Converts the NGUI-unit radius to screen pixels so it can be compared with touch
        // positions.
        this.joystickRadius = radius * Util.NGUIToScreenPixelRatio(); ;

        // Update joystick behavior.
        this.SetDynamicJoystick(InputController.IsDynamicJoystickEnabled);
    }

    /// <summary>
    /// Callback for the joystick range being set.
    /// </summary>
    /// <param name="range">The range</param>
    private void OnJoystickRangeSet(float range)
    {
        // Stored in screen pixels; until this is set, GetNormalizedPosition returns zero for every
        // joystick touch.
        this.joystickRange = range * Util.NGUIToScreenPixelRatio(); ;
    }

    /// <summary>
    /// Cleans up tracked touches when setting closed.
    /// </summary>
    private void SetPaused()
    {
        // Forgetting all tracked fingers means touches still held across the pause are ignored on
        // their later phases, because their ids are no longer in the dictionary.
        joystickTouchId = null;
        touches.Clear();

        // Only sends the end event if a move is in progress, so listeners never get an end without
        // a matching begin.
        if (isMovingWithJoystick)
        {
            if (inputController.JoystickMoveEndedAction != null)
            {
                inputController.JoystickMoveEndedAction();
            }
            isMovingWithJoystick = false;
        }
    }

    /// <summary>
    /// Performs an Unity3D API check for physical controllers.
    /// </summary>
    void PollForJoystick()
    {
        // Accumulates frame time so the costly device query runs about once per second instead of
        // every frame.
        timeSinceControllerDetection += Time.deltaTime;

        if (timeSinceControllerDetection < timeBetweenControllerDetectionChecks)
        {
            return;
        }

        // The timer is reset to zero rather than reduced by the interval, so the leftover part of
        // a long frame is dropped.
        timeSinceControllerDetection = 0;
        string[] joystickNames = Input.GetJoystickNames();
        // Only state changes raise events, so an unchanged device count sends nothing on later
        // checks.
        if (!controllerDetected && joystickNames.Length > 0)
        {
            controllerDetected = true;
            // Clears the flag so the first stick input after connecting sends a begin event, not
            // an update.
            isMovingWithJoystick = false;
            JoystickStatusChanged(InputController.JoystickStatus.CONNECTED);
            UnityEngine.Debug.Log("Controller Connected - " + joystickNames[0]);
        }
        else if (controllerDetected && joystickNames.Length == 0)
        {
            controllerDetected = false;
            // End the current move before reporting the disconnect, otherwise the character would
            // keep the last heading with no more input arriving.
            if (isMovingWithJoystick)
            {
                if (inputController.JoystickMoveEndedAction != null)
                {
                    inputController.JoystickMoveEndedAction();
                }
                isMovingWithJoystick = false;
            }
            JoystickStatusChanged(InputController.JoystickStatus.DISCONNECTED);
            UnityEngine.Debug.Log("Controller Disconnected");
        }
    }

    /// <summary>
    /// Emits joystick status change event.
    /// </summary>
    /// <param name="status">Joystick event dispatcher status.</param>
    private void JoystickStatusChanged(InputController.JoystickStatus status)
    {
        if (inputController.JoystickStatusChanged != null)
        {
            inputController.JoystickStatusChanged(status);
        }
    }

    /// <summary>
    /// Detects when controllers are connected or disconnected and checks for interaction
    /// </summary>
    private void DoPhysicalControllerCheck()
    {
        // Detect if a controller has been attached or removed
        PollForJoystick();

        // No controller attached we are done here
        if (!controllerDetected)
        {
            // Buttons and axes are read only while a controller is known to be attached.
            return;
        }

        // Buttons are checked before movement, so an action and a move in the same frame both go
        // through.
        CheckPhysicalButtons();
        CheckJoystickInput();
    }

    /// <summary>
    /// Detect when action buttons are pressed
    /// </summary>
    private void CheckPhysicalButtons()
    {
        // Action button
        if (UnityEngine.Input.GetKey(KeyCode.JoystickButton14) &&
            GameController.Instance != null &&
            GameController.Instance.PlayerComponent != null)
        {
            // GetKey fires on every frame the button is held, unlike the ability buttons below,
            // which fire once per press.
            GameController.Instance.PlayerComponent.OnActionButtonPressed();
        }

        // Check for Skill/Ability buttons
        if (UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton15))
        {
            TouchInputHandler.TryCastSpellForSlot(AbilitySlot.Ability1);
        }

        if (UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton13))
        {
            TouchInputHandler.TryCastSpellForSlot(AbilitySlot.Ability2);
        }

        if (UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton12))
        {
            TouchInputHandler.TryCastSpellForSlot(AbilitySlot.Ability3);
        }

        // Either of two buttons casts the home ability.
        if (UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton9) || UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton11))
        {
            TouchInputHandler.TryCastSpellForSlot(AbilitySlot.AbilityHome);
        }
    }

    /// <summary>
    /// Reads the stick axes, falls back to the directional buttons, and turns the result into move
    /// began, update and ended events.
    /// </summary>
    private void CheckJoystickInput()
    {
        // Taken before the state changes so the first moving frame sends a begin event and later
        // frames send updates.
        bool wasMoving = isMovingWithJoystick;

        // Magnitude is already normalized to 1, just check against an arbitrary small value to determine if there is movement
        float vMovement = Input.GetAxis("Vertical");
        float hMovement = Input.GetAxis("Horizontal");
        // Values of 0.05 or less on both axes count as the stick being at rest.
        bool justMoving = (Mathf.Abs(vMovement) > 0.05f || Mathf.Abs(hMovement) > 0.05f);

        if (!justMoving)
        {
            // Check directional button presses for up and down
            if (UnityEngine.Input.GetKey(KeyCode.JoystickButton4))
            {
                // Directional buttons are used only when the stick is at rest, and each sets its
                // axis to full travel.
                vMovement = -1f;
                justMoving = true;
            }
            else if (UnityEngine.Input.GetKey(KeyCode.JoystickButton6))
            {
                vMovement = 1f;
                justMoving = true;
            }

            // Directional buttons for left and right, mapped so the character moves
            // on screen in the direction of the pressed button
            if (UnityEngine.Input.GetKey(KeyCode.JoystickButton5))
            {
                hMovement = 1f;
                justMoving = true;
            }
            else if (UnityEngine.Input.GetKey(KeyCode.JoystickButton7))
            {
                hMovement = -1f;
                justMoving = true;
            }
        }

        if (justMoving)
        {
            // Horizontal is negated so the move vector matches the sign used by
            // GetNormalizedPosition, which also negates x.
            Vector3 pos = new Vector3(-hMovement, 0, vMovement);
            isMovingWithJoystick = true;

            if (!wasMoving)
            {
                if (this.inputController.JoystickMoveBeganAction != null)
                {
                    this.inputController.JoystickMoveBeganAction(pos);
                }
            }
            else
            {
                if (this.inputController.JoystickMoveUpdateAction != null)
                {
                    this.inputController.JoystickMoveUpdateAction(pos);
                }
            }
        }
        else if (isMovingWithJoystick)
        {
            isMovingWithJoystick = false;

            if (this.inputController.JoystickMoveEndedAction != null)
            {
                this.inputController.JoystickMoveEndedAction();
            }
        }
    }

    #region Public methods.

    /// <summary>
    /// Cast the given slot, if loaded.
    /// </summary>
    public static void TryCastSpellForSlot(AbilitySlot slot)
    {
        // Casting only works inside a dungeon while the HUD exists; in any other case the press is
        // ignored.
        if (GameController.Instance != null &&
            GameController.Instance.UIManager != null &&
            GameController.Instance.UIManager.HUD != null &&
            GameController.IsInDungeon)
        {
            Player player = GameController.Instance.PlayerComponent;
            if (player == null)
            {
                return;
            }

            Item avatar = player.Avatar;
            // The cast to object compares the reference directly, so no overloaded equality
            // operator on Item is used.
            if ((object)avatar == null)
            {
                return;
            }

            if (!avatar.ActiveAbilities.HasBeenSet)
            {
                return;
            }

            // A slot with no entry in the map, or with id 0, is treated as empty.
            int spellId = Util.GetValueOrDefault<AbilitySlot, int>(avatar.ActiveAbilities.Value, slot);
            if (spellId == 0)
            {
                return; // nothing loaded in that slot
            }

            SpellDefinition spell = SpellDefinitionController.Instance.FindById(spellId);
            if (spell == null)
            {
                return;
            }

            player.CastSpell(spell);
        }
    }

    /// <summary>
    /// Updates the input provider.
    /// </summary>
    public override void Update()
    {
        // Controller input is processed before touches each frame, so both can send move events in
        // the same frame.
        DoPhysicalControllerCheck();

        // Check for change in status of dynamic joystick.
        bool isDynamic = InputController.IsDynamicJoystickEnabled;
        // Only a change in the setting rebuilds the hitbox and origin, which keeps
        // SetDynamicJoystick from firing JoystickMovedAction every frame.
        if (isDynamic != this.dynamicJoystick)
        {
            this.dynamicJoystick = isDynamic;
            this.SetDynamicJoystick(isDynamic);
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    TouchInfo newTouch = new TouchInfo();
                    newTouch.beginTime = Time.time;
                    // GUI capture is decided once when the touch begins; a finger dragged off the
                    // GUI stays captured.
                    newTouch.inGUI = this.inputController.DidPressInGUI(touch.position);

                    Actor testActor = InputController.GetActorAtPosition(touch.position);
                    if (testActor != null)
                    {
                        // Only records that an actor was under the touch on begin; whether it
                        // becomes a click is decided later by the time threshold.
                        newTouch.testedForActor = true;
                    }

                    // The indexer overwrites any earlier entry left over for a reused fingerId.
                    this.touches[touch.fingerId] = newTouch;
                    if (this.inputController.TouchBegan != null)
                    {
                        this.inputController.TouchBegan(touch.position);
                    }

                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    // Ended and canceled events for fingers not tracked here, such as those from
                    // before a pause, are ignored.
                    if (!this.touches.ContainsKey(touch.fingerId))
                    {
                        break; // This happens due to interactions from stages interpreted as separate touches
                    }

                    TouchInfo touchEnd = this.touches[touch.fingerId];
                    // Removed before the callbacks run, so each finger is processed once.
                    this.touches.Remove(touch.fingerId);

                    if (this.inputController.TouchEnded != null)
                    {
                        this.inputController.TouchEnded(touch.position);
                    }

                    if (touchEnd.inGUI)
                    {
                        break; // GUI element capture the touch so there is nothing to do
                    }

                    // Duration is measured up to this frame, so a held touch that ends after 0.15
                    // seconds is not a tap even if it never moved.
                    bool clickInput = touchEnd.IsWithinClickThreshold();

                    // If we know it wasn't a joystick movement, hide our emote tray if there's one open
                    if (clickInput)
                    {
                        HUD hud = GameController.Instance.UIManager.HUD;
                        if (hud != null)
                        {
                            hud.HideEmoteTray(false);
                        }
                    }

                    // No longer past boundaries for a joystick move, determine if it was a click action
                    if (clickInput && touchEnd.testedForActor)
                    {
                        // A tap on an actor takes priority, so it does not reach the joystick end
                        // branch below.
                        if (this.inputController.InputClickedAction != null)
                            this.inputController.InputClickedAction(touch.position);
                    }
                    else if (this.joystickTouchId.HasValue && this.joystickTouchId.GetValueOrDefault() == touch.fingerId && this.joystickTouchId.HasValue)
                    {
                        // Was finger against joystick handler, joystick movement end
                        if (this.inputController.JoystickMoveEndedAction != null)
                        {
                            this.inputController.JoystickMoveEndedAction();
                        }

                        this.joystickTouchId = null; // No more joystick
                    }

                    break;
                default:
                    // Moved and stationary phases for untracked fingers are skipped.
                    if (!this.touches.ContainsKey(touch.fingerId))
                    {
                        break; // This happens due to interactions from stages interpreted as separate touches
                    }

                    if (this.inputController.TouchHeld != null)
                    {
                        this.inputController.TouchHeld(touch.position);
                    }

                    // TouchInfo is a struct, so this is a copy; changes to it are not written back
                    // to the dictionary.
                    TouchInfo touchInfo = this.touches[touch.fingerId];
                    if (touchInfo.inGUI)
                    {
                        break; // GUI element capture the touch so there is nothing to do
                    }

                    // While a tap on an actor is still possible, the touch is kept from taking the
                    // joystick.
                    if (touchInfo.IsWithinClickThreshold() && touchInfo.testedForActor)
                    {
                        break; // It's a click, don't do movement handling
                    }

                    if (!touchInfo.testedForJoystick)
                    {
                        // This flag is set only on the local copy, so the placement test below
                        // runs again on every held frame for this finger.
                        touchInfo.testedForJoystick = true;

                        // User has touched outside of the GUI and joystick. Check if the joystick is now tracked
                        if (!this.joystickTouchId.HasValue && this.InPlacementBounds(touch.position))
                        {
                            this.joystickTouchId = touch.fingerId;

                            if (this.dynamicJoystick)
                            {
                                if (GameController.Instance.UIManager.HUD == null)
                                {
                                    this.joystickOrigin = touch.position;
                                }
                                else
                                {
                                    // With a HUD, the panel decides the origin; without one, the
                                    // touch point itself is used.
                                    this.joystickOrigin = GameController.Instance.UIManager.HUD.JoystickPanel.CalculateOrigin(touch.position);
                                }

                                // Dynamic joystick will move
                                if (this.inputController.JoystickMovedAction != null)
                                {
                                    this.inputController.JoystickMovedAction(this.joystickOrigin);
                                }
                            }

                            if (this.inputController.JoystickMoveBeganAction != null)
                            {
                                // The begin event carries zero travel; the real heading follows in
                                // the update sent below in the same frame.
                                this.inputController.JoystickMoveBeganAction(Vector3.zero); // Initial behavior
                            }
                        }
                    }

                    // Sends updates only for the finger that owns the joystick, including the
                    // frame on which it took ownership.
                    if (this.joystickTouchId.HasValue && this.joystickTouchId.GetValueOrDefault() == touch.fingerId && this.joystickTouchId.HasValue)
                    {
                        if (this.inputController.JoystickMoveUpdateAction != null)
                        {
                            this.inputController.JoystickMoveUpdateAction(this.GetNormalizedPosition(touch.position));
                        }
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Returns a normalized joystick velocity.
    /// </summary>
    /// <param name="position">The position.</param>
    /// <returns>Heading with magnitude from 0 (no travel) to 1 (full travel)</returns>
    private Vector3 GetNormalizedPosition(Vector3 position)
    {
        if (!this.joystickRange.HasValue)
        {
            Debug.LogWarning("Cannot get joystick position before joystick UI is initialized");
            return Vector3.zero;
        }

        Vector3 diff = position - this.joystickOrigin;
        // Screen x and y become the world x and z axes with both signs flipped, and y is zero, so
        // the vector stays on the ground plane.
        Vector3 normalized = new Vector3(-diff.x, 0, -diff.y);

        // Anything outside the maximum joystick range should be considered full speed
        if (normalized.sqrMagnitude > this.joystickRange.Value * this.joystickRange.Value)
        {
            normalized = normalized.normalized;
        }
        else
        {
            normalized = normalized / this.joystickRange.Value;
        }

        return normalized;
    }

    /// <summary>
    /// Sets the dynamic joystick.
    /// </summary>
    /// <param name="enabled">Status to set.</param>
    public void SetDynamicJoystick(bool enabled)
    {
        // The origin and hitbox are rebuilt every time a joystick property changes, whether or not
        // the mode actually changed.
        this.dynamicJoystick = enabled;

        // Reset our origin when changing properties.
        this.joystickOrigin = this.joystickRadius.HasValue ?
            new Vector3(this.joystickRadius.Value, this.joystickRadius.Value, 0) : Vector3.zero;

        if (this.dynamicJoystick)
        {
            // A dynamic joystick can start anywhere inside the placement rect.
            this.joystickHitbox = this.joystickPlacementRect;
        }
        else
        {
            // Reduce the hitbox to just the joystick area and don't move the joystick location
            if (this.joystickRadius.HasValue)
            {
                // The fixed hitbox is the square at the screen corner that holds the circle around
                // the origin.
                this.joystickHitbox = new Rect(0, 0, this.joystickRadius.Value * 2f, this.joystickRadius.Value * 2f);
            }
            else
            {
                this.joystickHitbox = new Rect(0, 0, 0, 0);
            }

            // Only the fixed mode moves the pad right away; a dynamic pad moves when a finger
            // takes ownership of it.
            if (this.inputController.JoystickMovedAction != null)
            {
                this.inputController.JoystickMovedAction(this.joystickOrigin);
            }
        }
    }

    /// <summary>
    /// Determines if the coordinate pair is in the joystick placement bounds.
    /// </summary>
    /// <param name="screenCoords">Screen coords to test.</param>
    /// <returns>True if in bounds.</returns>
    public bool InPlacementBounds(Vector3 screenCoords)
    {
        // Touch positions use screen pixels with y going up from the bottom, the same space as the
        // hitbox.
        return this.joystickHitbox.Contains(screenCoords);
    }

    #endregion
}
