/*
 * Groups states: the machine swaps a group for its first registered child when transitioning, and
 * a group's outgoing transitions apply to all its descendants.
 */
using UnityEngine;
using System.Collections.Generic;

public class FSMStateGroup : FSMState
{
    List<FSMState> children = new List<FSMState>();

    public FSMStateGroup(FSMMachine fsm, string name) : base(fsm)
    {
        stateName =  name;
    }

    public void RegisterSelfAsChild(FSMState child)
    {
        children.Add(child);
    }

    //Returns first child
    public FSMState GetHeir()
    {
        if (children.Count >= 1)
        {
            return (children[0]);
        }
        return (null);
    }
}
