using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base for one machine state. StartState runs EnterStateCoroutine, then StateUpdate once per
/// frame, then ExitStateCoroutine, all as coroutines on the owning machine.
/// </summary>
[System.Serializable]
public class FSMState
{
    protected FSMMachine fsm;
    protected FSMStateGroup parentGroup = null; //Null if no parent

    protected bool initialized = false;
    public string stateName = "UNSPECIFIED STATE";

    public bool isRunning = false;
    public float lastIteration = 0;
    protected float timeEnterState;
    protected bool endState = false; //Set this if something weird happens

    //Takes input from Machine While State is Running
    protected bool skipEnding; //Should skip End Coroutine for state exit

    //Use FSMState(FSMMachine fsm) instead
    private FSMState() { }

    //Use this to create an active state
    public FSMState(FSMMachine fsm)
    {
        this.fsm = fsm;
        // This must happen before the machine starts, or the state is silently left out of
        // allStates.
        fsm.RegisterSelfAsState(this);
        ResetState();
        // This is set last, so NullOrUninitialized stays true until the constructor has completed.
        initialized = true;
    }

    public static bool NullOrUninitialized(FSMState state)
    {
        if (state == null)
        {
            return true;
        }
        if (!state.initialized)
        {
            return true;
        }
        return false;
    }

    public void ResetState()
    {
        timeEnterState = Time.timeSinceLevelLoad;
        endState = false; //Set this if something weird happens
        skipEnding = false;
    }

    //Predefined state activity
    public IEnumerator StartState()
    {
        ResetState();
        isRunning = true; // mark as running
        Coroutine timing = fsm.StartCoroutine(KeepTime());

        //Ensures prespawns get time to do their shit before state initializes
        if (Time.timeSinceLevelLoad < 1.0f)
        {
            // During the first second after a level load, the state waits until that second has
            // passed. For example, at 0.3 s it waits 0.7 s.
            yield return new WaitForSeconds(1.0f - Time.timeSinceLevelLoad);
        }

        yield return fsm.StartCoroutine(EnterStateCoroutine()); //Overloadable Setup Coroutine

        // Only BeginEndingState sets endState, and StartState's own reset clears it on entry.
        while (!endState)
        {
            StateUpdate(); //Overloadable Update Function

            yield return null; //Waits for the next frame
        }

        if (!skipEnding)
        {
            yield return fsm.StartCoroutine(ExitStateCoroutine());//Overloadable Ending Coroutine
        }

        isRunning = false;
        // The heartbeat stops before the handoff, so lastIteration no longer advances for this
        // finished state.
        fsm.StopCoroutine(timing);
        fsm.TransitionToNextState();//Call this at the end of each state
        yield break;
    }

    //Overload these to make active state
    protected virtual IEnumerator EnterStateCoroutine()
    {
        yield break;
    }

    protected virtual void StateUpdate()
    {
    }

    protected virtual IEnumerator ExitStateCoroutine()
    {
        yield break;
    }

    /// <summary>
    /// The StartState loop notices the request on its next frame. Calling this on a state that is
    /// not running only logs an error.
    /// </summary>
    public void BeginEndingState(bool skipEnding) //Don't trust state to end itself
    {   //Is set to false & managed in StartState()
        if (isRunning)
        {
            endState = true; //Activates when next StartState loop happens
            this.skipEnding = skipEnding;
        }
        else
        {
            Debug.LogError("Tried to end " + stateName + " when it wasn't even running.");
        }
    }

    public void SetParentGroup(FSMStateGroup stateGroup)
    {
        // The first group assigned is kept and later calls are ignored, so a state belongs to at
        // most one group.
        if (parentGroup == null)
        {
            parentGroup = stateGroup;
            parentGroup.RegisterSelfAsChild(this);
        }
    }

    public FSMStateGroup GetParentGroup()
    {
        return parentGroup;
    }

    public float GetTimeInState()
    {
        if (isRunning) //Provide no accurate answers if not actually running
        {
            return (Time.timeSinceLevelLoad - timeEnterState);
        }
        return (0.0f);
    }

    /// <summary>
    /// Heartbeat that FSMMachine.Update reads to detect a running state whose coroutine stopped.
    /// </summary>
    private IEnumerator KeepTime()
    {
        while (true)
        {
            lastIteration = Time.time;
            yield return null;
        }
    }
}
