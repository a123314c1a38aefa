using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class StateListener : MonoBehaviour
{
    [SerializeField]
    private UnityEvent enterEvent = new UnityEvent();
    [SerializeField]
    private UnityEvent exitEvent = new UnityEvent();

    public List<AppState> enterStates;

    private AppState previousState;
    private AppState nextState;

    //We subscribe to the StateChange Delegate
    private void Start()
    {
        // Subscribed in Start and removed in OnDestroy.
        StateManager.GetStates += MyStates;
        StateManager.UpdateStateEnter += OnStateEnter;
        StateManager.UpdateStateExit += OnStateExit;
    }

    private void OnDestroy()
    {
        StateManager.GetStates -= MyStates;
        StateManager.UpdateStateEnter -= OnStateEnter;
        StateManager.UpdateStateExit -= OnStateExit;
    }

    //This restates what the listener wants to use
    private List<AppState> MyStates ()
    {
        return enterStates;
    }

    //This function uses the Event State Enter Delegate to trigger the event via Invoke
    private void OnStateEnter(AppState receiveNewState)
    {
        nextState = receiveNewState;
        // The enter event fires only when moving into one of our states from a state outside the
        // list, so moving between two listed states does not re-fire it.
        if (CheckListOfStates(receiveNewState) == true && CheckListOfStates(previousState) == false)
        {
            enterEvent.Invoke();
        }
    }

    //This function uses the Event State Exit Delegate to trigger the event via Invoke
    private void OnStateExit (AppState receivePreviousState)
    {
        previousState = receivePreviousState;
        // The exit event fires only when leaving our states for one outside the list;
        // previousState is kept so the next enter check can tell where we came from.
        if (CheckListOfStates(receivePreviousState) == true && CheckListOfStates(StateManager.instance.currentState) == false)
        {
            exitEvent.Invoke();
        }
    }

    public void ChangeState (string stateName)
    {
        StateManager.instance.ChangeState(stateName);
    }

    /// <summary>
    /// Returns false on an empty list, so a listener with no states never fires either event.
    /// </summary>
    private bool CheckListOfStates (AppState stateRequest)
    {
        foreach (AppState checkState in enterStates)
        {
            if (checkState == stateRequest )
            {
                return true;
            }
           
        }
        return false;
    }
}
