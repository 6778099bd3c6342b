/*
 * The world's ordered goal list is tracked here, and the active goal is exposed through a
 * broadcasting property. When an avatar is set, it requests the goals. The server's reply selects
 * the first unfinished goal, and later progress updates move on to the next goal once the current
 * one reaches its target. AttachEvents must be called with the game for these server events to
 * arrive. A disconnect resets the active goal to an empty info.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public sealed class WorldGoalController
{
    public BroadcastingProperty<WorldGoalInfo, WorldGoalController> ActiveGoal { get; private set; }

    private List<WorldGoalInfo> WorldGoals{get;set;}
    public int DeathCount { get; private set; }

    public event System.Action<WorldGoalInfo> ActiveGoalProgressUpdated;

    public WorldGoalController()
    {
        GameController.Instance.AddAvatarSetEventWatcher(OnAvatarSet);

        ActiveGoal = new BroadcastingProperty<WorldGoalInfo, WorldGoalController>(this);
    }

    public void AttachEvents(Game game)
    {
        game.ServerEvents.PlayerDied += OnPlayerDied;
        game.ServerEvents.Disconnected += OnDisconnected;
        game.ServerEvents.WorldGoalInfoReceived += OnGetWorldGoals;
        game.ServerEvents.WorldGoalUpdated += OnWorldGoalUpdated;
    }

    private void OnAvatarSet(MyItem avatar)
    {
        Operations.GetWorldGoals();
    }
    
    private void OnGetWorldGoals(List<WorldGoalInfo> worldGoals)
    {
        // The death count restarts with every goal list received, even an empty one.
        DeathCount = 0;

        if ( worldGoals == null || worldGoals.Count == 0 ) { return; }

        WorldGoals = worldGoals;

        // For Current/Target pairs 5/5, 2/10, 0/3 the loop stops at index 1. If all goals are
        // complete, the index ends equal to Count and the else branch runs.
        int activeGoalId = 0;
        foreach(var goal in WorldGoals)
        {
            if ( goal.Current < goal.Target ) { break; }
            activeGoalId++;
        }

        if ( Util.IsValidIndex(WorldGoals, activeGoalId ) )
        {
            ActiveGoal.Value = WorldGoals[activeGoalId];
        }
        else
        {
            Debug.LogError("joined a world in which all of the world goals were already complete? worldGoals count = " + WorldGoals.Count + ", active goal index = " + activeGoalId);

            // set something so that we don't go into an endless retry loop about getting the world goals
            ActiveGoal.Value = new WorldGoalInfo();
        }
    }

    private void OnWorldGoalUpdated(int id, int currentCount)
    {
        if ( WorldGoals == null )
        {
            Debug.LogError("worldgoals list is null in OnWorldGoalUpdated");
            return;
        }

        int worldGoalListIndex = WorldGoals.FindIndex(x => x.Id == id );
        if ( worldGoalListIndex == -1 )
        {
            Debug.LogError("OnWorldGoalUpdated with id " + id + " but that isn't in the local world goal list");
            return;
        }

        WorldGoalInfo worldGoal = WorldGoals[worldGoalListIndex];
        worldGoal.Current = currentCount;

        // The progress event fires for whichever goal was updated, which need not be the active
        // one.
        if ( ActiveGoalProgressUpdated != null )
        {
            ActiveGoalProgressUpdated(worldGoal);
        }

        // On completion the next goal in list order becomes active. When the last goal completes,
        // ActiveGoal is left unchanged.
        if ( worldGoal.Current >= worldGoal.Target )
        {
            // iterate to the next world goal if it's valid
            int nextGoalListIndex = worldGoalListIndex + 1;
            if ( Util.IsValidIndex(WorldGoals, nextGoalListIndex) )
            {
                WorldGoalInfo nextWorldGoal = WorldGoals[nextGoalListIndex];
                if ( nextWorldGoal != null )
                {
                    ActiveGoal.Value = nextWorldGoal;
                }
            }
        }
    }

    private void OnPlayerDied()
    {
        DeathCount++;
    }

    private void OnDisconnected(ExitGames.Client.Photon.StatusCode statusCode)
    {
        // An empty info is used here rather than null, matching the fallback for a world whose
        // goals are all complete.
        ActiveGoal.Value = new WorldGoalInfo();
    }
}
