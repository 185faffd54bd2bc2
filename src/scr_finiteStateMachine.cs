/*
 * Runs one state at a time from a table keyed by state id. Each Update enters the current state if
 * it has not been entered yet, updates it, then asks it for the id to go to and switches when that
 * id differs from its own. ChangeState exits the old state, enters the new one and raises
 * onChangeState with the new id; ForceChangeState takes the same path from outside. The start
 * state is added even when it is missing from allStates, and a later state with a duplicate id
 * replaces the earlier one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class scr_finiteStateMachine
{
    public event Action<int> onChangeState;

    private Dictionary<int, scr_fsmBaseState> states;
    private scr_fsmBaseState currentState;
    /// <summary>
    /// Stays -1 until the first successful change.
    /// </summary>
    private int previousStateID = -1;
    /// <summary>
    /// Delays the start state's Enter to the first Update. If a change is forced before that, the
    /// start state is never entered, so its Exit is skipped too.
    /// </summary>
    private bool haveEntered;

    public scr_finiteStateMachine(scr_fsmBaseState startState, params scr_fsmBaseState[] allStates)
    {
        states = new Dictionary<int, scr_fsmBaseState>();

        for (int i = 0; i < allStates.Length; i++)
        {
            states[allStates[i].GetID()] = allStates[i];
        }

        states[startState.GetID()] = startState;
        currentState = startState;
    }

    public void Update()
    {
        if (!haveEntered)
        {
            haveEntered = true;
            currentState.Enter();
        }

        currentState.Update();

        int nextStateID = currentState.CheckTransitions();

        // A state that answers its own id stays, and its Enter is not run again.
        if (nextStateID != currentState.GetID())
        {
            ChangeState(nextStateID);
        }
    }

    public void ForceChangeState(int stateID)
    {
        ChangeState(stateID);
    }

    private void ChangeState(int stateID)
    {
        scr_fsmBaseState nextState;

        // An unknown id logs an error and changes nothing, including the previous id.
        if (!states.TryGetValue(stateID, out nextState))
        {
            Debug.LogError("scr_finiteStateMachine has no state with id " + stateID);
            return;
        }

        previousStateID = currentState.GetID();

        if (haveEntered)
        {
            currentState.Exit();
        }

        currentState = nextState;
        haveEntered = true;
        currentState.Enter();

        if (onChangeState != null)
        {
            onChangeState(stateID);
        }
    }

    public int GetCurrentStateID()
    {
        return currentState.GetID();
    }

    public int GetPreviousStateID()
    {
        return previousStateID;
    }

    public T GetCurrentState<T>()
    {
        if (currentState is T)
        {
            return (T)(object)currentState;
        }

        return default(T);
    }

    public T GetState<T>()
    {
        // If several states are of type T, which one is returned depends on the dictionary's
        // enumeration order, which is not fixed.
        foreach (scr_fsmBaseState state in states.Values)
        {
            if (state is T)
            {
                return (T)(object)state;
            }
        }

        return default(T);
    }
}
