/*
 * Drives local player movement with a three-state machine: Idle, Moving and Paused. Input
 * forwarded by PlayerInput reaches the On* methods, which call whichever handler delegates the
 * current state installed. Entering Idle or Moving installs the movement handlers; entering Paused
 * clears them, so clicks and presses are ignored. Handlers pick a MoveStrategy and send Move.
 * While Moving, Update ticks that strategy and returns to Idle when it reports completion.
 * Joystick and drag input bypass the delegates and act on MoveStrategy directly.
 */
using System;
using Debug = UnityEngine.Debug;
using Operations = Photon.MmoDemo.Client.Operations;

using UnityEngine;

public class PlayerState
{
    /// <summary>
    /// Event is public so outside code can drive transitions through SendEvent; Pause is only set
    /// up as a transition out of Idle, and only Idle leads out of Paused.
    /// </summary>
    public enum Event { Idle, Move, Pause }
    private enum State { Idle, Moving, Paused }

    private Player Player { get; set; }
    private StateMachine<State, Event> StateMachine { get; set; }

    /// <summary>
    /// These delegates are null while Paused, which is why every forwarding method checks for null
    /// before invoking.
    /// </summary>
    private Action<Actor> ActorClickedAction { get; set; }
    private Action<Actor> ActorPressBeganAction { get; set; }
    private Action<Actor> ActorPressEndedAction { get; set; }

    private Action<Vector3> GroundClickedAction { get; set; }
    private Action<Vector3> GroundPressBeganAction { get; set; }
    private Action<bool, Vector3> GroundPressEndedAction { get; set; }

    /// <summary>
    /// Holds the active movement; null when nothing is moving, and cleared on completion, press end
    /// or joystick end.
    /// </summary>
    public MoveStrategy MoveStrategy { get; private set; }

    public PlayerState(Player player)
    {
        Player = player;

        // setup state machine
        {
            StateMachine = new StateMachine<State, Event>();

            // fake entry event for starting to idle
            StateMachine.SetupEvent(Event.Idle, null, State.Idle, null);

            // states
            {
                // idle
                {
                    // Idle's enter callback installs the movement handlers, so input works right
                    // after the constructor's initial Idle event.
                    StateMachine.SetupState(State.Idle, EnterIdle, null, null);
                    // enter/exit triggers for normal events
                    StateMachine.SetupEvent(Event.Idle, State.Idle, State.Idle, null);
                    StateMachine.SetupEvent(Event.Move, State.Idle, State.Moving, null);
                    StateMachine.SetupEvent(Event.Pause, State.Idle, State.Paused, null);
                }

                // moving
                {
                    StateMachine.SetupState(State.Moving, EnterMoving, null, UpdateMoving);
                    // enter/exit triggers for normal events
                    StateMachine.SetupEvent(Event.Idle, State.Moving, State.Idle, null);
                    // Move while already Moving stays in Moving, so a new click or press can
                    // replace the strategy without passing through Idle.
                    StateMachine.SetupEvent(Event.Move, State.Moving, State.Moving, null);
                }

                // paused
                {
                    // Paused's enter callback wipes every handler delegate, so actor and ground
                    // input is dropped until an Idle event arrives.
                    StateMachine.SetupState(State.Paused, ResetIInputHandlerCallbacks, null, null);
                    // enter/exit triggers for normal events
                    StateMachine.SetupEvent(Event.Idle, State.Paused, State.Idle, null);
                }
            }

            // start in idle
            StateMachine.Event(Event.Idle);
        }
    }

    /// <summary>
    /// Must be called each frame by the owner; only Moving has an update callback, so this advances
    /// movement only in that state.
    /// </summary>
    public void Update()
    {
        StateMachine.Update();
    }

    #region input handler forwarding
    
    public void OnActorClicked(Actor actor)
    {
        if (ActorClickedAction != null)
        {
            ActorClickedAction(actor);
        }
    }

    public void OnActorPressBegan(Actor actor)
    {
        if (ActorPressBeganAction != null)
        {
            ActorPressBeganAction(actor);
        }
    }

    public void OnActorPressEnded(Actor actor)
    {
        if (ActorPressEndedAction != null)
        {
            ActorPressEndedAction(actor);
        }
    }

    public void OnGroundClicked(Vector3 groundPos)
    {
        if (GroundClickedAction != null)
        {
            GroundClickedAction(groundPos);
        }
    }

    public void OnGroundPressBegan(Vector3 groundPos)
    {
        if (GroundPressBeganAction != null)
        {
            GroundPressBeganAction(groundPos);
        }
    }

    public void OnGroundPressEnded(bool didHit, Vector3 groundPos)
    {
        if (GroundPressEndedAction != null)
        {
            GroundPressEndedAction(didHit, groundPos);
        }
    }
    
    #endregion // input handler forwarding

    public void OnInputPress(Vector3 pos)
    {
        if (MoveStrategy != null)
        {
            MoveStrategy.InputPositionChanged(pos);
        }
    }
 
    public void OnInputJoystickMoveBegan(Vector3 dir)
    {
        // A joystick start replaces whatever strategy was running, such as a click-to-move, before
        // sending Move.
        MoveStrategy = new MoveInDirectionStrategy(Player, true);
        SendEvent(Event.Move);
    }

    public void OnInputJoystickMoveUpdate(Vector3 dir)
    {
        if (MoveStrategy != null)
        {
            MoveStrategy.InputDirectionChanged(dir);
        }
    }
    
    public void OnInputJoystickMoveEnded()
    {
        if (MoveStrategy != null)
        {
            // Complete is called before the strategy is dropped so it can finish its own work;
            // Idle is sent even if there was no strategy.
            MoveStrategy.Complete();
            MoveStrategy = null;
        }

        SendEvent(Event.Idle);
    }
 
    public void SendEvent(Event stateMachineEvent)
    {
        StateMachine.Event(stateMachineEvent);
    }

    #region Recombination
    /// <summary>
    /// Reuses the click path, so interacting programmatically targets the actor, starts a move or
    /// attack and may open the remote-player popup, exactly as a click would.
    /// </summary>
    public void InteractWithTarget(Actor targetActor)
    {
        HandleOnActorClicked(targetActor);
    }
    #endregion
    
    #region input handler functions

    private void ResetIInputHandlerCallbacks()
    {
        ActorClickedAction = null;
        ActorPressBeganAction = null;
        ActorPressEndedAction = null;

        GroundClickedAction = null;
        GroundPressBeganAction = null;
        GroundPressEndedAction = null;
    }

    private void SetupMovementIInputHandlerCallbacks()
    {
        // Clearing first guarantees that no handler from a previous setup survives.
        ResetIInputHandlerCallbacks();
        
        ActorClickedAction = HandleOnActorClicked;
        ActorPressBeganAction = HandleOnActorPressBegan;
        ActorPressEndedAction = HandleOnActorPressEnded;

        GroundClickedAction = HandleOnGroundClicked;
        GroundPressBeganAction = HandleOnGroundPressBegan;
        GroundPressEndedAction = HandleOnGroundPressEndedAction;
    }

    private void HandleOnActorClicked(Actor actor)
    {
        // Only actors whose Interactable flag is both set and true become targets; friendly ones
        // get a move-to strategy, all others an attack strategy.
        if (actor.Item.Interactable.HasBeenSet && actor.Item.Interactable.Value)
        {
            Player.PlayerTarget.SetTarget(actor);
            if (actor.Item.Friendly)
            {
                MoveStrategy = new MoveToGameObjectStrategy(Player, actor);
            }
            else
            {
                MoveStrategy = new AttackStrategy(Player, actor);
            }

            SendEvent(Event.Move);
        }

        // remote player popup
        var hud = GameController.Instance.UIManager.HUD;
        // The popup check does not depend on interactability: it needs a remote player, the HUD in
        // World mode and the menu not already visible. Guild names are passed only when set and
        // non-empty, and the guild id only when the remote player is in a guild.
        if (actor.IsRemotePlayer && hud.mode == HUD.HudMode.World && hud.remotePlayerMenu.Visible == false)
        {
            bool localIsInGuild = Player.Item.GuildName.HasBeenSet && !string.IsNullOrEmpty(Player.Item.GuildName.Value);
            bool remoteIsInGuild = actor.Item.GuildName.HasBeenSet && !string.IsNullOrEmpty(actor.Item.GuildName.Value);

            Operations.GetRemotePlayerStats(actor.Item.Text.Value);
            GameController.Instance.UIManager.HUD.PrepRemotePlayerPopup(
                localIsInGuild ? Player.Item.GuildName.Value : null,
                remoteIsInGuild ? actor.Item.GuildName.Value : null,
                remoteIsInGuild ? actor.Item.GuildId.Value : (int?)null
            );
        }
        
    }

    private void HandleOnActorPressBegan(Actor actor)
    {
        if (actor.Item.Interactable.HasBeenSet && actor.Item.Interactable.Value)
        {
            Player.PlayerTarget.SetTarget(actor);

            if (actor.Item.Friendly)
            {
                MoveStrategy = new MoveToGameObjectStrategy(Player, actor);
            }
            else
            {
                MoveStrategy = new AttackStrategy(Player, actor);
            }

            SendEvent(Event.Move);
        }

        // The pathing indicator is spawned at the actor's position even when the actor was not
        // interactable and no move began.
        Player.SpawnPathingIndicatorAt(actor.transform.position);
    }

    private void HandleOnActorPressEnded(Actor actor)
    {
        if (MoveStrategy != null)
        {
            MoveStrategy.Complete();
            MoveStrategy = null;
        }

        SendEvent(Event.Idle);
    }

    private void HandleOnGroundClicked(Vector3 groundPos)
    {
        MoveStrategy = new MoveToGroundPositionStrategy(Player, groundPos);
        SendEvent(Event.Move);

        Player.SpawnPathingIndicatorAt(groundPos);
    }

    private void HandleOnGroundPressBegan(Vector3 groundPos)
    {
        // A ground press starts a directional move, which is then steered by the positions that
        // OnInputPress forwards while the press lasts.
        MoveStrategy = new MoveInDirectionStrategy(Player, false);
        SendEvent(Event.Move);
    }

    private void HandleOnGroundPressEndedAction(bool didHit, Vector3 groundPos)
    {
        if (MoveStrategy != null)
        {
            MoveStrategy.Complete();
            MoveStrategy = null;
        }

        SendEvent(Event.Idle);
    }

    #endregion // input handler functions

    #region state machine functions

    private void EnterIdle()
    {
        SetupMovementIInputHandlerCallbacks();
    }

    private void EnterMoving()
    {
        SetupMovementIInputHandlerCallbacks();   
    }

    private void UpdateMoving()
    {
        // Assumes a strategy is present; every SendEvent(Event.Move) in this class comes right
        // after MoveStrategy is assigned.
        MoveStrategy.Update();

        if (MoveStrategy.IsComplete)
        {
            // Idle is sent before the strategy is cleared, and clearing it keeps a finished
            // strategy from receiving further input.
            SendEvent(Event.Idle);

            // reset strategy on complete
            MoveStrategy = null;
        }
    }
    #endregion // state machine functions
}
