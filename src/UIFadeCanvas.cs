/*
 * Fades a CanvasGroup in or out after a delay, starting hidden and non-interactive. Input goes off
 * at the end of a fade out. It comes on at the end of a fade in only when interactability is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIFadeCanvas : MonoBehaviour
{
    public float transitionSpeed;
    public float delayStart;

    private CanvasGroup myCanvas;
    private float transitionTime;
    public bool interactability = true;

    // Start is called before the first frame update
    void Start()
    {
        myCanvas = GetComponent<CanvasGroup>();
        // The Inspector speed is divided by 10 once here, e.g. 5 becomes 0.5, so a fade takes two
        // seconds.
        transitionSpeed /= 10;
        myCanvas.alpha = 0;
        myCanvas.interactable = false;
        myCanvas.blocksRaycasts = false;
    }

    public void FadeOutCanvas ()
    {
        StartCoroutine(fadeoutMenu());
    }

    public void FadeInCanvas()
    {
        StartCoroutine(fadeinMenu());
    }

    IEnumerator fadeoutMenu ()
    {
        yield return new WaitForSeconds(delayStart);

        transitionTime = 0f;
        while (myCanvas.alpha > 0)
        {
            // The scaled speed is the share of the fade done per second, whatever the frame rate.
            transitionTime += transitionSpeed * Time.deltaTime;
            // Lerp runs from fixed ends rather than the current alpha, so each fade covers the
            // full range.
            myCanvas.alpha = Mathf.Lerp(1f, 0f, transitionTime);
            yield return new WaitForEndOfFrame();
        }

        // Input stays on until the fade out has finished.
        myCanvas.interactable = false;
        myCanvas.blocksRaycasts = false;

    }

    IEnumerator fadeinMenu()
    {
        yield return new WaitForSeconds(delayStart);

        transitionTime = 0f;
        while (myCanvas.alpha < 1)
        {
            transitionTime += transitionSpeed * Time.deltaTime;
            myCanvas.alpha = Mathf.Lerp(0f, 1f, transitionTime);
            yield return new WaitForEndOfFrame();
        }

        if (interactability == true)
        {
            myCanvas.interactable = true;
            myCanvas.blocksRaycasts = true;
        }

    }

}
