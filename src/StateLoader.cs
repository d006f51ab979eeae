/*
 * Loads a queued chain of states one per call, front first. doLoad takes the head, makes it
 * State.currentState and passes itself to that state's setup as the callback, so each finished
 * setup loads the next state until the target is current. Each state's data comes from
 * State.lastState.getData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StateLoader {
    public IState targetState;
    public DateTime timeStartedSwitching;

    Action<IState> onGotToTargetState;
    List<IState> statesToLoad;

    public StateLoader(Action<IState> gotToTargetState_in, List<IState> statesToLoad_in, IState targetState_in)
    {
        onGotToTargetState = gotToTargetState_in;
        statesToLoad = statesToLoad_in;
        targetState = targetState_in;
    }

    public void doLoad(bool lastCallSucceeded = true)
    {
        int index = 0;
        IState toLoad = null;
        if (statesToLoad.Count > 0)
        {
            toLoad = statesToLoad[index];
        }

        // A failed setup ends the chain and reports whatever state is now current.
        if (lastCallSucceeded == false)
        {
            Debug.LogError("state setup failed(returned false to the return function), unhandled condition currently");
            onGotToTargetState(State.currentState);
            return;
        }

        if (State.currentState == targetState)
        {
            if (onGotToTargetState != null)
            {
                onGotToTargetState(targetState);
            }
            return;
        }

        if (statesToLoad.Count == 0)
        {
            Debug.LogError("Not at target states, but no states to load.  not good. current state: " + State.currentState + " vs target state:" + targetState.GetType().Name);
            if (onGotToTargetState != null)
            {
                onGotToTargetState(State.currentState);
            }
            return;
        }

        statesToLoad.RemoveAt(index);

        object data = null;
        if (State.lastState != null)
        {
            data = State.lastState.getData(toLoad);
        }
        // currentState moves before setup runs, so setup already sees itself as current.
        State.currentState = toLoad;

        toLoad.setup(doLoad, data);
        Debug.Log("Load state " + toLoad);
    }
}
