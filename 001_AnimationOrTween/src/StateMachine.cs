using UnityEngine;
using System;
using System.Collections.Generic;


// Hierarchical Finite State Machine that allows more complex state transitions.
// This class uses a generic enum type for states and events. (so don't mix more than one type of enum
// for a state machine)
// When an event defines a transition, it can define different results depending on the current state.
// For example:
// The event "UsePortal" may transition to "DoorOpen" if the doorway is currently closed.
// The same event might transition to "OpenandClose" if the door is opened after it is broken.

// States don't transition to one another, instead events drive state.

// States have update functions (like fsm canned actions) but only the current state's update function is
// called
public class StateMachine<StateEnum, EventEnum>
	where StateEnum : struct, IConvertible // System.Enum
	where EventEnum : struct, IConvertible // System.Enum
{
    /// <summary>
    /// Pairs the target state of one transition with the optional callback that runs between the
    /// old state's exit and the new state's entry.
    /// </summary>
    private class TransitionInformation
    {
        public TransitionInformation(StateEnum desiredState, StateChangeFunction stateChangeFunction)
        {
            this.desiredState = desiredState;
            this.stateChangeFunction = stateChangeFunction;
        }

        public StateChangeFunction stateChangeFunction;
        public StateEnum desiredState;
    }

    public delegate void EntryFunction();
    public delegate void UpdateFunction();
    public delegate void ExitFunction();

    // If you want a function to be called when a transition occurs.
    // NOTE: this is only called if the transition occurs, not if the transition isn't defined for the
    // current state
    public delegate void StateChangeFunction();

    // If this is true, then changing states will log debug messages
    private bool verboseLogging = false;
    // this object will be referenced in the state logging message if you want the log entry
    // associated with a game object
    private UnityEngine.Object loggingObject = null;

    // Don't allow state transitions in entry/exit/transition/event functions
    private bool currentlyChangingEvent = false;
    // if true, we can't call setup functions since we are already running
    private bool isFinalized = false;

    // The map of states to update functions 
    private Dictionary<StateEnum, UpdateFunction> updateFunctions = new Dictionary<StateEnum, UpdateFunction>();

    // collecitons of functions for managing states
    private Dictionary<StateEnum, EntryFunction> entryFunctions = new Dictionary<StateEnum, EntryFunction>();
    private Dictionary<StateEnum, ExitFunction> exitFunctions = new Dictionary<StateEnum, ExitFunction>();

    // This is the key data structure for this class
    // This is your map of events to the resulting transitions
    // You look up into this by event enum and then by starting state
	// Keep in mind that "alltransitions" state is a Nullable value so we can mix it with other states
	private Dictionary<EventEnum, Dictionary<int,TransitionInformation>> eventInformation  = new Dictionary<EventEnum, Dictionary<int,TransitionInformation>>();

    // The state the machine is currently in
    private StateEnum? currentState;
    // Use a null reference if you don't have an update function to call
    // We hold a reference to it here for performance
    private UpdateFunction currentUpdateFunction = null;

    // used in exception messages
    private static string StateMachineType
    {
        get { return "StateMachine< " + typeof(StateEnum) + ", " + typeof(EventEnum) + " >"; }
    }

    // if true, log state changes to Debug.Log
    public bool VerboseLogging
    {
        get { return verboseLogging; }
        set { verboseLogging = value; }
    }

    // used for debug logging
    public UnityEngine.Object LoggingObject
    {
        get { return loggingObject; }
        set { loggingObject = value; }
    }

    /// <summary>
    /// Null until the first event fires; no entry function runs at construction, so a state must be
    /// reached through an event.
    /// </summary>
    public StateEnum? CurrentState
    {
        get { return currentState; }
    }

    // work around for the inability to assert generic parameter constraints
    static StateMachine()
    {
        if (!typeof(StateEnum).IsEnum)
        {
            throw new ArgumentException(StateMachineType + ": StateEnum must be an enum type");
        }
        if (!typeof(EventEnum).IsEnum)
        {
            throw new ArgumentException(StateMachineType + ": EventEnum must be an enum type");
        }
    }

    // Setup an event to drive the finite state machine based on the starting state (or all states).
    // The event will change the machine to the desiredState if transitioned exactly while in the startState
    public void SetupEvent(EventEnum transitionEvent, StateEnum? startState, StateEnum desiredState, StateChangeFunction stateChangeFunction)
    {
        if (isFinalized)
        {
            throw new System.InvalidOperationException(StateMachineType + " can't SetupEvent after isFinalized");
        }

        // if there was not already an entry for the event, add a new entry to the map
        if (!eventInformation.ContainsKey(transitionEvent))
        {
            eventInformation.Add(transitionEvent, new Dictionary<int, TransitionInformation>());
        }
         // retrieve the entry
        Dictionary<int, TransitionInformation> eventResultMap = eventInformation[transitionEvent];
        // Assert that the start state doesn't already have an entry for the event
        if (eventResultMap.ContainsKey(StateEnumWrapper(startState)))
        {
            throw new InvalidOperationException(
                StateMachineType + " already has event " + transitionEvent + " from state " + startState + " defined.");
        }
        //Now add the entry for the event based on the start state
        eventResultMap.Add(StateEnumWrapper(startState), new TransitionInformation(desiredState, stateChangeFunction));
    }

    // entry, exit, and update functions are optional
    public void SetupState(StateEnum state, EntryFunction entryFunction, ExitFunction exitFunction, UpdateFunction updateFunction)
    {
        if (isFinalized)
        {
            throw new InvalidOperationException(StateMachineType + " can't SetupState after isFinalized");
        }

        // A state can be set up once; any registered entry, exit or update function blocks a
        // second call, even one that supplies different functions.
        if (entryFunctions.ContainsKey(state) || updateFunctions.ContainsKey(state) || exitFunctions.ContainsKey(state))
        {
            throw new InvalidOperationException(StateMachineType + ": State " + state + " already has some functions defined");
        }
		
        if (entryFunction != null)
        {
            entryFunctions.Add(state, entryFunction);
        }
        if (exitFunction != null)
        {
            exitFunctions.Add(state, exitFunction);
        }
        if (updateFunction != null)
        {
            updateFunctions.Add(state, updateFunction);
        }
    }

    // Update must be called each game tick
    public void Update()
    {
        // don't allow any more setup calls after update
        isFinalized = true;

        if (currentUpdateFunction != null)
        {
            currentUpdateFunction();
        }
    }

    // Use this function to invoke events
    public void Event(EventEnum theEvent)
    {
        // don't allow any more setup calls after Event
        isFinalized = true;

        // Entry, exit and change callbacks run with this flag set, so firing an event from inside
        // them throws instead of nesting transitions.
        if (currentlyChangingEvent)
        {
            throw new InvalidOperationException(StateMachineType + " can't call Event from a Entry, Exit, or Transition function!");
        }

        bool foundTransition = false;

        Dictionary<int, TransitionInformation> transitionDict;
        TransitionInformation transition;
        if (eventInformation.TryGetValue(theEvent, out transitionDict)
            && transitionDict.TryGetValue(StateEnumWrapper(currentState), out transition))
        {
            SetState(transition.desiredState, transition.stateChangeFunction);
            foundTransition = true;
        }


        // An event with no transition from the current state throws rather than being ignored. If
        // currentState is still null, currentState.Value itself throws InvalidOperationException
        // before the message is built.
        if (!foundTransition)
        {
            // you can supress this assert by catching events not defined in the map
            throw new InvalidOperationException(StateMachineType + ": Event " + theEvent + " couldn't transition from state " + currentState.Value);
        }
    }

    private void SetState(StateEnum newState, StateChangeFunction stateChangeFunction)
    {
        if (VerboseLogging)
        {
            string logstr = "Transition from state " + currentState + " to state " + newState;
            if (LoggingObject != null)
            {
                Debug.Log(LoggingObject.name + ": " + logstr, LoggingObject);
            }
            else
            {
                Debug.Log(logstr);
            }
        }

        // The order is exit of the old state, then the change callback, then currentState
        // assignment, then entry; the exit and change callbacks still see the old state.
        currentlyChangingEvent = true;

        // Start with the exit function
        ExitFunction exit;
        if (currentState != null && exitFunctions.TryGetValue(currentState.Value, out exit))
        {
            exit();
        }

        if (stateChangeFunction != null)
        {
            stateChangeFunction();
        }

        // update our bookkeeping
        currentState = newState;

        EntryFunction entry;
        if (entryFunctions.TryGetValue(newState, out entry))
        {
            entry();
        }


        // Cleared before the update function is cached; if an entry or exit callback throws, the
        // flag stays true and every later Event throws.
        currentlyChangingEvent = false;

        // cache the update function for fast lookup
		if (!updateFunctions.TryGetValue(newState, out currentUpdateFunction))
        {
            // no function in the map
            currentUpdateFunction = null;
        }
    }

    // convert a Nullable<StateEnum> into an int that we can use with our dictionaries
    // because we can't use Nullable<enum> as dictionary keys (= many C# headaches)
    private int StateEnumWrapper(StateEnum? state)
    {
        int ret;
        if (state != null)
        {
            Enum e = state.Value as Enum;
            // this does an explicit cast, probably faster than guess_what.ToString() + Parse()
            // but may take a perf hit
            ret = Convert.ToInt32(e);

            if (ret == int.MinValue)
	            throw new ArgumentException("StateEnumWrapper doesn't support enumerated types that have a value of " + ret);
        }
		else
		{
			ret = int.MinValue;
		}
		return ret;
    }
}
