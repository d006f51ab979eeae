using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Tracks the active screen as a chain of states, each pointing to its parent, and moves between
/// chains by cleaning up the branches that are left and setting up the branches that are entered.
/// </summary>
public class State
{
    public static event Action<IState> OnStateSwitched;

    public static IState currentState = NullState.instance;
    public static IState lastState = NullState.instance;
    private static StateLoader loader = null;

    /// <summary>
    /// Fills the two lists with the parts of the current and target chains that differ, then cleans
    /// up the states being left. This is a side effect that moves currentState, so canEnterState
    /// does not call it. resetupCommonAncestor is not read here.
    /// </summary>
    static void getTargetAndToRemoveLists(IState targetState, bool resetupCommonAncestor,
            List<IState> statesToDeactivate, List<IState> statesToActivate)
    {
        statesToDeactivate.Clear();
        statesToActivate.Clear();

        List<IState> currentStateStack = getStateStack(currentState);
        List<IState> targetStateStack = getStateStack(targetState);

        // The shared prefix of both chains stays active. Only states that are not on the target
        // chain get deactivated.
        statesToDeactivate.AddRange(currentStateStack);
        statesToDeactivate.RemoveAll(delegate(IState toRemove) { return targetStateStack.Contains(toRemove); });

        // This list is in root-to-leaf order, because getStateStack reverses its result. The
        // loader sets these states up from the front.
        statesToActivate.AddRange(targetStateStack);
        statesToActivate.RemoveAll(delegate(IState toRemove) { return currentStateStack.Contains(toRemove); });

        //cleanup any states that need cleaning for this state transition
        for(int i = statesToDeactivate.Count-1; i >=0; i--)
        {
            bool cleanedUpWell = statesToDeactivate[i].cleanup();
            // On a failed cleanup, currentState stays on the state that failed and the remaining
            // parents are not cleaned up. The caller then stops and does not load the activate list.
            if(cleanedUpWell == false)
            {
                Debug.LogError("Wasn't able to clean up a state: " + statesToDeactivate[i].GetType() + " .  Make sure to look at fallback behaviour, especially if we, as programmers can expect this");
                return;
            }

            // After each cleanup, currentState steps up to the parent, so it ends at the common
            // ancestor when every cleanup succeeds.
            currentState = statesToDeactivate[i].getStateParentNode().parentState;
        }

    }

    /// <summary>
    /// Asks only the states that would be newly entered whether they can be entered. The states on
    /// the current branch are not cleaned up, and currentState does not move.
    /// </summary>
    public static bool canEnterState(IState targetState, bool resetupCommonAncestor = false)
    {
        List<IState> statesToActivate = new List<IState>();

        List<IState> currentStateStack = getStateStack(currentState);
        statesToActivate.AddRange(getStateStack(targetState));
        statesToActivate.RemoveAll(delegate(IState toRemove) { return currentStateStack.Contains(toRemove); });
        
        foreach (IState curState in statesToActivate)
        {
            if (curState.canEnter() == false)
            {
                return false;
            }
        }
        return true;
    }

    public static void setState(IState targetState, Action<IState> onReturn = null,
        bool resetupCommonAncestor = false, bool immediate = false)
    {
        // A null target is treated as the empty root state.
        if (targetState == null) targetState = NullState.instance;

        // Switching to the state that is already current does nothing, unless the caller asks for
        // the common ancestor to be rebuilt.
        if (targetState == currentState && !resetupCommonAncestor)
            return;

        // Set before the switch, so StateLoader can ask the previous state for hand-off data
        // through getData.
        lastState = currentState;
        // fast track for Null state, no need to wait a frame...since the user doesn't
        // know they are there. more specifically, so the app closing is smooth
        if (immediate || targetState == NullState.instance || UserData.Instance == null)
        {
            Debug.Log("calling set state to : " + targetState.GetType().Name);
            List<IState> statesToDeactivate = new List<IState>();
            List<IState> statesToActivate = new List<IState>();

            getTargetAndToRemoveLists(targetState, resetupCommonAncestor, statesToDeactivate, statesToActivate);
            if (statesToDeactivate.Count > 0 && currentState != statesToDeactivate[0].getStateParentNode().parentState)
                return;

            internalSetState(targetState, statesToDeactivate, statesToActivate, resetupCommonAncestor, onReturn);
            Debug.Log("after internalSetState : " + targetState.GetType().Name);
        }
        else
        {
            //load a single frame before doing anything major, just to give a chance for some updates to complete
            // like Button delegates firing etc.  basically, state has to transition between other stuff;
            SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(
                delegate()
                {
                    Debug.Log("calling set state to : " + targetState.GetType().Name);
                    List<IState> statesToDeactivate = new List<IState>();
                    List<IState> statesToActivate = new List<IState>();

                    // The lists are worked out inside the callback, so they use the currentState
                    // as it stands one frame later, not at the time of the call.
                    getTargetAndToRemoveLists(targetState, resetupCommonAncestor, statesToDeactivate, statesToActivate);
                    if (statesToDeactivate.Count > 0 && currentState != statesToDeactivate[0].getStateParentNode().parentState)
                        return;

                    internalSetState(targetState, statesToDeactivate, statesToActivate, resetupCommonAncestor, onReturn);
                    Debug.Log("after internalSetState : " + targetState.GetType().Name);
                });
        }
    }

    /// <summary>
    /// Either starts a StateLoader for the states to be entered, or finishes the switch at once
    /// when nothing new needs loading.
    /// </summary>
    private static void internalSetState(
        IState targetState, 
        List<IState> statesToDeactivate, 
        List<IState> statesToActivate,
        bool resetupCommonAncestor,
        Action<IState> onReturn)
    {
        // Tears down the state that is current after the cleanups, which is the common ancestor,
        // and queues it again at the front so it is set up anew before its children.
        if (resetupCommonAncestor && currentState != NullState.instance)
        {
            //remove/load this ancestor, using the StateToDeactivate and ToActivate lists;
            IState commonAncestor = currentState;

            // The result of this cleanup is ignored, unlike the cleanups in
            // getTargetAndToRemoveLists.
            commonAncestor.cleanup();
            IState parent = commonAncestor.getStateParentNode().parentState;
            //now put the state on the beginning of the list

            statesToActivate.Insert(0, commonAncestor);
            Debug.Log("setting up common anscestor " + commonAncestor.GetType().Name + " current state is : " + currentState.GetType().Name);

            // Steps back to the ancestor's parent, so the loader's first setup re-enters the
            // ancestor from above it.
            currentState = parent;
        }

        if (statesToActivate.Count > 0)//need states to activate
        {
            // Only one loader is kept. Starting a new switch replaces the reference to any earlier
            // one.
            loader = new StateLoader(onReturn, statesToActivate, targetState);
            loader.doLoad();
        }
        else//no new states to loadup, just set done
        {
            currentState = targetState;
            if (onReturn != null)
            {
                onReturn(targetState);
            }
        }
    }

    /// <summary>
    /// Returns the chain from the root down to the given state. For example, a leaf C with parent
    /// B, and B with root A, gives [A, B, C]. Every state in the chain must return a non-null
    /// parent node, and the loop stops at a null parentState.
    /// </summary>
    private static List<IState> getStateStack(IState state)
    {
        List<IState> stateStack = new List<IState>();

        IState state_iter = state;
        StateNode parentsNode = null;
        // Builds a trace string that is never printed.
        string debugout = string.Empty;
        while (state_iter != null)
        {
            debugout += state_iter.GetType().Name + ",";
            parentsNode = state_iter.getStateParentNode();
            stateStack.Add(state_iter);
            state_iter = parentsNode.parentState;
        }

        stateStack.Reverse();
        return stateStack;
    }

    public static bool stateIsActiveAsLeafOrBranch(IState isItActive)
    {
        List<IState> stateStack = getStateStack(currentState);
        return stateStack.Contains(isItActive);
    }

    /// <summary>
    /// True only when the state is an ancestor of the current leaf. The leaf itself is not counted.
    /// </summary>
    public static bool stateIsActiveAsBranch(IState isItActive)
    {
        List<IState> stateStack = getStateStack(currentState);
        if (stateStack.Count < 2)
            return false;

        stateStack.RemoveAt(stateStack.Count - 1);
        return stateStack.Contains(isItActive);
    }

    /// <summary>
    /// Switches back to the state that was current before the last setState call. Because setState
    /// overwrites lastState, calling this twice swaps between the two states.
    /// </summary>
    public static void rollBackLastSuccessState(Action<IState> onReturn = null,
        bool resetupCommonAncestor = false, bool immediate = false)
    {
        if (lastState != null)
            setState(lastState, onReturn, resetupCommonAncestor, immediate);
    }

    /// <summary>
    /// Places that are not listed map to the empty root state.
    /// </summary>
    public static IState GetState(GUIController.Place placeId)
    {
        IState state = NullState.instance;
        switch (placeId)
        {
            case GUIController.Place.ADVENTURE:
                state = AdventureState.instance;
                break;
            case GUIController.Place.CAFE:
                state = CafeState.Instance;
                break;
            case GUIController.Place.PUMPKIN_PATCH:
                state = PumpkinState.Instance;
                break;
            case GUIController.Place.FARMER_MARKET:
                state = FarmerMarketState.Instance;
                break;
            case GUIController.Place.TEAM:
                state = MyDeckState.Instance;
                break;
            case GUIController.Place.PVP:
                state = PvPState.Instance;
                break;
        }
        return state;
    }
}
