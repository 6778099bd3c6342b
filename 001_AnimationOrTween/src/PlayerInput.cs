/*
 * Routes clicks, presses and joystick moves to the PlayerState of the Player component found on
 * the same GameObject. Clicks and presses are first resolved against an actor under the screen
 * position through InputController. Presses that hit no actor fall back to a ground raycast. While
 * a joystick move is in progress, the JoystickActive flag makes click and press handlers return
 * early, so touch and joystick never steer at once. Player is only assigned in Start, so these
 * handlers expect Start to have run.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
    public Player Player { get; private set; }
    
    /// <summary>
    /// Set by OnInputJoystickMoveBegan and cleared by OnInputJoystickMoveEnded; click, press-began
    /// and press-ended all return immediately while it is true.
    /// </summary>
    private bool JoystickActive { get; set; }

    private void Start()
    {
        Player = GetComponent<Player>();
    }

    public void OnInputClicked(Vector3 pos)
    {
        if (JoystickActive || !enabled) { return; }

        // ignore multi touch
        if (Input.touchCount > 1) { return; }
        
        if (Player == null)
        {
            Debug.LogError("this.Player == null in PlayerInput.OnInputClicked");
            return;
        }
        if (Player.PlayerState == null)
        {
            Debug.LogError("this.Player.PlayerState == null in PlayerInput.OnInputClicked");
            return;
        }
        // Any click that passes the guards above closes the emote tray before the actor lookup,
        // even when the click hits nothing.
        if (GameController.Instance.UIManager.HUD != null)
        {
            GameController.Instance.UIManager.HUD.HideEmoteTray(false);
        }
        else
        {
            Debug.LogWarning("HUD is null in PlayerInput.OnInputClicked");
        }

        Actor colliderActor = InputController.GetActorAtPosition(pos);
        if (colliderActor != null)
        {
            Player.PlayerState.OnActorClicked(colliderActor);
        }        
    }

    public void OnInputPressBegan(Vector3 pos)
    {
        if (JoystickActive || !enabled) { return; }

        Actor colliderActor = InputController.GetActorAtPosition(pos);
        if (colliderActor != null)
        {
            Player.PlayerState.OnActorPressBegan(colliderActor);
        }
        else
        {
            // Ground is tried only when no actor was hit, and the press is forwarded only if the
            // ground raycast actually hit.
            bool wasHit;
            Vector3 groundPos = InputController.GetGroundClickPos(pos, out wasHit);
            if (wasHit)
            {
                Player.PlayerState.OnGroundPressBegan(groundPos);
            }
        }        
    }

    /// <summary>
    /// Every drag position goes straight to PlayerState, which hands it to the current move
    /// strategy if there is one.
    /// </summary>
    public void OnInputPressUpdate(Vector3 pos)
    {
        Player.PlayerState.OnInputPress(pos);
    }

    public void OnInputPressEnded(Vector3 pos)
    {
        if (JoystickActive || !enabled) { return; }

        Actor colliderActor = InputController.GetActorAtPosition(pos);
        if (colliderActor != null)
        {
            Player.PlayerState.OnActorPressEnded(colliderActor);
        }
        else
        {
            bool wasHit;
            Vector3 groundPos = InputController.GetGroundClickPos(pos, out wasHit);
            // Unlike press-began, the end is forwarded even on a miss, with wasHit, so a press
            // that began on ground can still be ended.
            Player.PlayerState.OnGroundPressEnded(wasHit, groundPos);
        }
    }

    public void OnInputJoystickMoveBegan(Vector3 dir)
    {
        JoystickActive = true;
        Player.PlayerState.OnInputJoystickMoveBegan(dir);
    }

    public void OnInputJoystickMoveUpdate(Vector3 dir)
    {
        Player.PlayerState.OnInputJoystickMoveUpdate(dir);
    }

    public void OnInputJoystickMoveEnded()
    {
        if (Player != null && Player.PlayerState != null)
        {
            Player.PlayerState.OnInputJoystickMoveEnded();
        }
        
        // Cleared after forwarding, so click and press input resumes only once the state has
        // handled the joystick end.
        JoystickActive = false;
    }
}
