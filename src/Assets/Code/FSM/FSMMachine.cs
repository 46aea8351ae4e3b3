/*
 * Runs a finite state machine whose states are FSMState objects, each running as a coroutine
 * started on this component. States and transitions register themselves while being constructed,
 * and StartMachine then stops registration and enters nextState, or else the first registered
 * state. Each frame Update polls the transitions relevant to the current state. The first one that
 * fires stores its target in nextState and tells the current state to end, and that state's
 * coroutine then calls TransitionToNextState to swap states. A null nextState means no transition
 * is pending.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class FSMMachine : MonoBehaviour
{
    public int numberOfStates_DEBUG;
    public int numberOfTransitions_DEBUG;
    public int numberOfRelevantTransitions_DEBUG;

    public List<FSMState> allStates = new List<FSMState>();
    public List<FSMTransition> allTransitions = new List<FSMTransition>();
    public List<FSMTransition> relevantTransitions = new List<FSMTransition>();

    //Initializating (if you already know you don't need to change this machine probably)
    FSMState defaultState; //State that is set if something wierd happens
    bool initialized = false;

    //Current state
    public FSMState currentState;
    public string StateName_DEBUG = string.Empty;
    public FSMState nextState;
    
    void Update()
    {
        // Polling pauses while a target is pending, so once a transition fires nothing can replace
        // its target while the old state runs its ExitStateCoroutine.
        if (FSMState.NullOrUninitialized(nextState))
        {
            FSMTransition transition = CheckForTriggeredTransition();
            if (transition != null)
            {
                nextState = transition.toState;
                currentState.BeginEndingState(transition.skipEnding);
            }
        }

        if (!FSMState.NullOrUninitialized(currentState))
        {
            // KeepTime stamps lastIteration every frame while the state runs, so a stamp a second
            // old means its coroutines stopped, and the state is restarted in place with any
            // pending target dropped. E.g. Time.time 5.3 and lastIteration 4.2 gives 4.2 <= 4.3,
            // so it restarts.
            if (currentState.isRunning && (currentState.lastIteration <= Time.time - 1.0f))
            {
                nextState = null;
                SyncTransitionsOnStateStart();
                StartCoroutine(currentState.StartState());
            }
        }

        if (initialized)
        {
            if (FSMState.NullOrUninitialized(currentState))
            {
                Debug.LogError(gameObject.name + "'s FSM mysteriously stopped working. Rebooting.");
                nextState = defaultState;
                TransitionToNextState();
            }
        }
        if (currentState != null)
        {
            StateName_DEBUG = currentState.stateName;
        }
        numberOfStates_DEBUG = allStates.Count;
        numberOfTransitions_DEBUG = allTransitions.Count;
        numberOfRelevantTransitions_DEBUG = relevantTransitions.Count;
    }

    //Should be called by states in their constructors
    public void RegisterSelfAsState(FSMState newState)
    {
        // Registrations after StartMachine are ignored, so a transition created later is never
        // polled. A duplicate is stored once.
        if (!initialized)
        {
            if (!allStates.Contains(newState))
            {
                allStates.Add(newState);
            }
        }
    }

    //Should be called by transitions in their constructors
    public void RegisterSelfAsTransition(FSMTransition newTransition)
    {
        if (!initialized)
        {
            if (!allTransitions.Contains(newTransition))
            {
                allTransitions.Add(newTransition);
            }
        }
    }

    //Starts engine
    public void StartMachine()
    {
        if (!initialized)
        {
            initialized = true;
            // At least one state must be constructed before StartMachine, or indexing the empty
            // list throws.
            defaultState = allStates[0];

            if (FSMState.NullOrUninitialized(nextState))
            {
                nextState = defaultState;
            }

            TransitionToNextState();
        }
    }

    public void TransitionToNextState()
    {
        if (initialized)
        {
            //Check for null state
            if (FSMState.NullOrUninitialized(nextState))
            {
                Debug.LogError("State Machine attempted to transition to undefined state!");
                nextState = defaultState;
            }

            //Check for loop state: if at end of group, set to first in group
            var tmpState = nextState;
            // Groups never run themselves; each is replaced by its first child, repeating for
            // nested groups (A holds B holds S gives S). A childless or self-heired group falls
            // back to the default, and tmpState then tracks the default so a childless default
            // group ends the loop.
            while (nextState.GetType() == typeof(FSMStateGroup))
            {
                nextState = ((FSMStateGroup)nextState).GetHeir();
                if (nextState == null || tmpState == nextState)
                {
                    Debug.LogError(tmpState.stateName + " does not contain any sub states!");
                    nextState = defaultState;
                    if (tmpState == defaultState)
                        break;
                    tmpState = defaultState;
                }
            }

            //ACTUAL TRANSITIONING PART OF THE FUNCTION
            //Debug log selection
            if (!FSMState.NullOrUninitialized(currentState))
            {
                Debug.Log("FSM: transition from " + currentState.stateName + " to " + nextState.stateName);
            }
            else
            {
                Debug.Log("FSM: starting FSM in " + nextState.stateName);
            }

            //Pre-transitioning work
            currentState = nextState;
            // Clearing nextState resumes polling. The sync must follow the currentState assignment
            // because it walks the new state's parent chain.
            nextState = null;
            SyncTransitionsOnStateStart();

            //Start next state
            StartCoroutine(currentState.StartState());
        }
    }

    //Reset transition parameters seen as relevent to current state
    void SyncTransitionsOnStateStart()
    {
        if (!initialized)
            return;
        relevantTransitions.Clear();

        //Make list of given state's parent group and all predecessor groups
        List<FSMState> affiliatedStates = new List<FSMState>();
        // Collects the state and every enclosing group, e.g. S in B in A gives {S, B, A}, so a
        // transition leaving a group applies to all members.
        FSMState groupState = currentState;
        while (groupState != null)
        {
            affiliatedStates.Add(groupState);
            groupState = groupState.GetParentGroup();
        }

        //Select only affiliated transitions to candidate list
        for (int i = 0; i < allTransitions.Count; i++)
        {
            if (affiliatedStates.Contains(allTransitions[i].fromState))
            {
                allTransitions[i].InitCheck();
                relevantTransitions.Add(allTransitions[i]);
            }
        }

        if (relevantTransitions.Count <= 0)
        {
            Debug.LogWarning(currentState.stateName + " does not have any transitions.");
        }
    }

    FSMTransition CheckForTriggeredTransition()
    {
        if (!FSMState.NullOrUninitialized(currentState) && currentState.isRunning)
        {
            // Checked in registration order, and the first transition that fires wins.
            for (int i = 0; i < relevantTransitions.Count; i++)
            {
                bool triggered = relevantTransitions[i].CheckTriggered();
                if (triggered)
                {
                    return (relevantTransitions[i]);
                }
            }
        }
        return (null);
    }

	public void SetState (FSMState newState)
	{
		// Unregistered states are ignored. Otherwise the current state ends with its exit
		// coroutine and any pending target is overwritten.
		if(allStates.Contains(newState))
        {
			nextState = newState;
			currentState.BeginEndingState (false);
		}
	}
}
