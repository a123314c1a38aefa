/*
 * Logs when the StateManager enters or leaves the one state held in enterState, and can switch to
 * exitState five seconds after entering it. It hooks into StateManager's static events in Start
 * and answers GetState with enterState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExampleClassUsingStates : MonoBehaviour
{
	public AppState enterState;
	public AppState exitState;
	public bool changeState;

	// Use this for initialization
	void Start ()
	{
		//subscribe to the Events
		StateManager.GetState += MyState;
		StateManager.UpdateStateEnter += OnStateEnter;
		StateManager.UpdateStateExit += OnStateExit;
	}

	/// <summary>
	/// Unsubscribing here keeps the static events from calling handlers on a destroyed object.
	/// </summary>
	void OnDestroy ()
	{
		StateManager.GetState -= MyState;
		StateManager.UpdateStateEnter -= OnStateEnter;
		StateManager.UpdateStateExit -= OnStateExit;
	}
	
	//Get the State of the GameObject
	AppState MyState()
	{
		return enterState;
	}
	
	void OnStateEnter(AppState receiveNewState)
	{
		if (enterState == receiveNewState)
		{
			Debug.Log(transform.name + "<color='yellow'> Enter State :: </color>" + enterState);
			// With changeState set, each entry into enterState starts one timed switch to
			// exitState.
			if (changeState)
				StartCoroutine(GoToExitState());
		}
	}
	
	void OnStateExit(AppState receivePreviousState)
	{
		if (enterState == receivePreviousState)
		{
			Debug.Log(transform.name + "<color='red'> Exit State :: </color>" + enterState);
		}
	}
	
	//For Testing Purpose, go to the exitState
	IEnumerator GoToExitState()
	{
		Debug.Log("<color='cyan'> Timed Action to perform and switch to new State </color>" + exitState);
		yield return new WaitForSeconds(5f);
		Debug.Log("<color='cyan'> Time to change state</color> " + exitState);
		StateManager.instance.ChangeState(exitState);
	}

}
