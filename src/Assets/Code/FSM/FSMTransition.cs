/*
 * Holds an edge of the state machine from one state to another, fired by a check delegate supplied
 * after construction. The constructor registers the edge with the machine. The machine calls
 * InitCheck each time the source state or an ancestor group starts, then polls CheckTriggered
 * every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class FSMTransition
{
    public FSMState fromState;
    public FSMState toState;
    public bool skipEnding;

    //Beginning check dalegate (optional)
    public delegate void initDelegate();
    initDelegate InitMethod;

    //Check if should transition delegate
    public delegate bool checkDelegate();
    checkDelegate CheckMethod;

    //Prevents unneeded run time
    bool delegatesSet = false;

    public FSMTransition(FSMMachine fsm, FSMState fromState, FSMState toState, bool skipEnding)
    {
        fsm.RegisterSelfAsTransition(this);
        this.fromState = fromState;
        this.toState = toState;
        this.skipEnding = skipEnding;
    }

    /// <summary>
    /// Without a check delegate the transition never fires and logs an error every frame it is
    /// polled.
    /// </summary>
    public bool CheckTriggered()
    {
        if (CheckMethod != null)
        {
            return (CheckMethod());
        }
        else
        {
            Debug.LogError("No trigger check defined for transition to " + toState.stateName);
            return (false);
        }
    }

    public void InitCheck()
    {
        if(InitMethod != null)
        {
            InitMethod();
        }
    }

    //Sets transition check parameters
    public void SetDelegates(FSMTransition.initDelegate initParam, FSMTransition.checkDelegate checkParam)
    {
        // A second call logs an error but still replaces both delegates.
        if (delegatesSet)
        {
            Debug.LogError("Delegates set twice for transition " + fromState.stateName + " > " + toState.stateName);
        }

        InitMethod = initParam;
        CheckMethod = checkParam; //Actual trigger check
        delegatesSet = true;
    }
    
    public static void MultipleStateCharacterTransition (FSMMachine fsm, List<FSMState> transitionFrom, FSMState transitionTo, bool skipEnding, Character c, FSMTransition.initDelegate initDelegate, FSMTransition.checkDelegate checkDelegate)
    {
        // Select is lazy, so the foreach below is what constructs one CharacterTransition per
        // source state, all sharing the same target, delegates and skipEnding.
        var transitionList = transitionFrom.Select(fromState => new CharacterTransition (fsm, fromState, transitionTo, skipEnding, c));

        foreach(CharacterTransition t in transitionList)
        {
            t.SetDelegates(initDelegate, checkDelegate);
        }
    }
}
