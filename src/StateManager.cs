using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the current AppState and tells the listeners about every change: first the exit of the
/// old state, then the enter of the new one.
/// </summary>
public class StateManager : MonoBehaviour
{
    public delegate AppState StateRequest();
    public delegate List<AppState> StatesRequest();
    public delegate void StateUpdate(AppState state);

    public static StateManager instance;

    // Listeners report the states they belong to through these.
    public static event StateRequest GetState;
    public static event StatesRequest GetStates;
    public static event StateUpdate UpdateStateEnter;
    public static event StateUpdate UpdateStateExit;

    public AppState currentState = AppState.None;
    public AppState startState = AppState.MainMenu;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        StartCoroutine(EnterStartState());
    }

    /// <summary>
    /// Waits one frame, so every listener has subscribed in its own Start first.
    /// </summary>
    IEnumerator EnterStartState()
    {
        yield return null;
        ChangeState(startState);
    }

    /// <summary>
    /// currentState is already the new state while the exit event runs, which the listeners rely
    /// on.
    /// </summary>
    public void ChangeState(AppState newState)
    {
        AppState previousState = currentState;
        currentState = newState;

        if (UpdateStateExit != null)
            UpdateStateExit(previousState);
        if (UpdateStateEnter != null)
            UpdateStateEnter(newState);
    }

    public void ChangeState(string stateName)
    {
        ChangeState((AppState)Enum.Parse(typeof(AppState), stateName));
    }
}
