/*
 * Exposes state switches for UI events: by name, to gotoState at once, or to gotoState after half
 * a second. The decide class only pairs two states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateChange : MonoBehaviour
{
	public AppState gotoState;
	
	public void ChangeState(string stateName)
	{
		StateManager.instance.ChangeState(stateName);
	}
	
	public void ChangeState()
	{
		StateManager.instance.ChangeState(gotoState);
	}

	public void TimedState()
	{
		StartCoroutine(DelayedChangeState());
	}

	IEnumerator DelayedChangeState()
	{
		yield return new WaitForSeconds(.5f);
		StateManager.instance.ChangeState(gotoState);
	}
}

[Serializable]
public class decide{
	public AppState checkState;
	public AppState gotoState;

}
