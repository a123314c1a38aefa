/*
 * Moves and scales a text from one RectTransform's local position and scale to another's over
 * floatTime seconds, then clears the text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class UIFloatingText : MonoBehaviour
{
    public float floatTime = 1.25f;

    public TextMeshProUGUI textDisplay;
    public RectTransform startPoint;
    public RectTransform endPoint;

    private RectTransform textTrans;
    private Coroutine animating;

    void Start()
    {
        textDisplay.text = "";
        textTrans = textDisplay.rectTransform;
    }

    public void DisplayText (string textToDisplay)
    {
        // A request made while a text is animating is dropped, not queued.
        if (animating == null)
        {
            animating = StartCoroutine(AnimateText(textToDisplay));
        }   
    }

    IEnumerator AnimateText (string textToDisplay)
    {
        float startTime = Time.time;
        float percent = 0;

        textDisplay.text = textToDisplay;

        while (percent < 1)
        {
            // This uses Time.time, so the motion follows scaled game time. The last frame can pass
            // 1, and Lerp and Slerp clamp it.
            percent = (Time.time - startTime) / floatTime;


            textTrans.localPosition = Vector3.Lerp(startPoint.localPosition, endPoint.localPosition, percent);
            textTrans.localScale = Vector3.Slerp(startPoint.localScale, endPoint.localScale, percent);

            yield return new WaitForEndOfFrame();
        }
        textDisplay.text = "";
        // Clearing the handle lets the next DisplayText start.
        animating = null;
    }



}
