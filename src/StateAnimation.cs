/*
 * Plays an intro and outro on this object's Animator by setting its "play" bool when the
 * StateManager enters or leaves any state in transitionStates. The exit handler records
 * previousState, which PlayAnimIn later reads, so moving directly between two listed states leaves
 * the animation running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class StateAnimation : MonoBehaviour
{
	public List<AppState>transitionStates;

	[Space(10)]
	public AppState exceptionState;
	AppState nextState;
	AppState previousState;
	public float delayStart = 0;

	Animator myAnimator;
	float transitionTime;

	// Use this for initialization
	void Start ()
	{
		myAnimator = GetComponent<Animator>();
		
		//subscribe to the Events
		StateManager.GetStates += MyStates;
		StateManager.UpdateStateEnter += OnStateEnter;
		StateManager.UpdateStateExit += OnStateExit;
	}

	void OnDestroy ()
	{
		StateManager.GetStates -= MyStates;
		StateManager.UpdateStateEnter -= OnStateEnter;
		StateManager.UpdateStateExit -= OnStateExit;
	}

	List<AppState> MyStates()
	{
		return transitionStates;
	}

	void OnStateEnter(AppState receiveNewState)
	{
		nextState = receiveNewState;

		if(CheckListOfStates(receiveNewState)){
			PlayAnimIn();
		}


	}
	
	void OnStateExit(AppState receivePreviousState)
	{
		previousState = receivePreviousState;
		if (CheckListOfStates(receivePreviousState))
		{
			PlayAnimOut();
		}
	}

	bool CheckListOfStates(AppState stateRequest)
	{
		foreach (AppState item in transitionStates)
		{
			if (item == stateRequest)
				return true ;
		}
		return false;
	}

	public void PlayAnimIn()
	{
		// Skips the intro when the prior state was exceptionState or was itself listed, so the
		// object does not replay while already shown.
		if (exceptionState != previousState && !CheckListOfStates(previousState))
		{
			StartCoroutine(DelayedPlayAnimIn());
		}
	}

	public void PlayAnimOut()
	{
		// previousState was just set to a listed state, so in practice the outro depends on
		// whether StateManager's current state is outside the list.
		if (!CheckListOfStates(previousState) || (!CheckListOfStates(StateManager.instance.currentState)))
		{
			myAnimator.SetBool("play", false);	
		}

	}

	IEnumerator DelayedPlayAnimIn()
	{
		yield return new WaitForSeconds(delayStart);
		// Runs after delayStart seconds.
		myAnimator.SetBool("play", true);
	}
}
