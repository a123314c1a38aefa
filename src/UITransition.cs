using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/* NOTES:
 * -----NO ANIMATORS-----
 * IMPORTANT: 
 * For VS to actually pick this up there should be NO spaces in the class name
 * and the class name needs to be the same as the file name*/
[RequireComponent(typeof(CanvasGroup))]
public class UITransition : MonoBehaviour
{
    /// <summary>
    /// These are the states in which this screen is visible.
    /// </summary>
    public List<AppState> transitionStates;

    [Space(10)]
    public AppState exceptionState;

    private AppState nextState;
    private AppState previousState;

    public float transitionSpeed;
    public float delayStart;

    private CanvasGroup myCanvas;

    private float transitionTime;

    private void Start()
    {
        myCanvas = GetComponent<CanvasGroup>();

        // The Inspector value is divided by ten once here, so transitionSpeed must not be changed
        // again before Start runs.
        transitionSpeed /= 10;

        myCanvas.alpha = 0;
        myCanvas.interactable = false;
        myCanvas.blocksRaycasts = false;

        // StateManager asks for and notifies these lists through these events, so this object must
        // exist before any state change it has to see; OnDestroy lets go of them.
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

    private List<AppState> MyStates()
    {
        return transitionStates;
    }

    private void OnStateEnter(AppState receiveNewState)
    {
        nextState = receiveNewState;

        if (CheckListOfStates(receiveNewState))
        {
            FadeCanvasIN();

        }
    }
    private void OnStateExit(AppState receivePreviousState)
    {
        previousState = receivePreviousState;
        if (CheckListOfStates(receivePreviousState))
        {
            FadeCanvasOUT();
        }
    }

    private bool CheckListOfStates(AppState stateRequest)
    {
        foreach (AppState item in transitionStates)
        {
            if (item == stateRequest)
            {
                return true;
            }
        }

        return false;
    }

    // VISIBLE
    public void FadeCanvasIN()
    {
        // Input stays blocked until the canvas is fully shown.
        transitionTime = 0;
        myCanvas.interactable = false;
        myCanvas.blocksRaycasts = false;


        // if the exception state happens off a certain state, do a full screen fade out transition.
        // if the exception state happend of a "repeating" state, do just an instant transition by 
        // disabling the canvas group object
        if (exceptionState != previousState)
        {
            // A fade only runs when coming from a state where this screen was hidden. Moving
            // between two of its own states shows it at once.
            if (!CheckListOfStates(previousState))
            {
                StartCoroutine(FadeIn());
            }
            else
            {
                myCanvas.alpha = 1;
                myCanvas.interactable = true;
                myCanvas.blocksRaycasts = true;
            }
        }
        else
        {
            myCanvas.alpha = 1;
            myCanvas.interactable = true;
            myCanvas.blocksRaycasts = true;
        }
    }

    IEnumerator FadeIn()
    {
        yield return new WaitForSeconds(delayStart);
        while (myCanvas.alpha < 1)
        {
            // transitionSpeed is the share of the fade done each second.
            transitionTime += transitionSpeed * Time.deltaTime;
            myCanvas.alpha = Mathf.Lerp(0, 1, transitionTime);
            yield return new WaitForEndOfFrame();
        }
        myCanvas.interactable = true;
        myCanvas.blocksRaycasts = true;
    }

    // HIDE
    public void FadeCanvasOUT()
    {
        // A fade-in still waiting out its delay is dropped, so the hidden screen stays hidden.
        StopAllCoroutines();
        transitionTime = 0;
        myCanvas.interactable = false;
        myCanvas.blocksRaycasts = false;

        // if the exception state happens to STAY on this exact state, it will ignore the transition
        if (exceptionState == StateManager.instance.currentState)
        {
            myCanvas.alpha = 0;
            return;
        }

        // it will ignore in between transitions until the exception state finishes
        if (!CheckListOfStates(previousState) || !CheckListOfStates(StateManager.instance.currentState))
        {
            StartCoroutine(FadeOut());
        }
    }

    IEnumerator FadeOut()
    {
        while (myCanvas.alpha > 0)
        {
            transitionTime += transitionSpeed * Time.deltaTime;
            myCanvas.alpha = Mathf.Lerp(1, 0, transitionTime);
            yield return new WaitForEndOfFrame();
        }
    }
}
