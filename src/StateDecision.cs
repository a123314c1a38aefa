/*
 * Changes the app state using a serialized list of from-to state pairs, each checked against the
 * current state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class StateDecision : MonoBehaviour {
    [SerializeField]
    public List<decide> decisions;    

    public void RunDecision() {
        foreach (decide decision in decisions) {
            // The current state is read anew for each entry, not once before the loop.
            if (decision.checkState == StateManager.instance.currentState) {
                StateManager.instance.ChangeState(decision.gotoState);
            }
        }
    }

}
