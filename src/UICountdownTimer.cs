/*
 * Runs a numbered countdown that ends by showing a go message and changing the app state. Each
 * number takes its colors from the lists at index number minus one. Barfiller animates the ring
 * and then calls RemoveCount, which starts either the next number or GoDelay, so the coroutines
 * chain until the count reaches zero. countdownTime is used up as it counts and is restored from
 * savedCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UICountdownTimer : MonoBehaviour
{
    //Starting at 3 ending at 1 Ending with GO
    public AnimationCurve curve;


    public int countdownTime;
    private int savedCount;

    public Image TimeSpot;
    public Image timerCircle;

    //we need 3 fill colors and 3 background colors
    public List<Color> fillColors;
    public List<Color> backgroundColors;

    public TextMeshProUGUI counter;

    private int counting;

    public float loadingTime;

    public GameObject goText;
    public AppState nextState;


    // Start is called before the first frame update
    void Start()
    {
        goText.SetActive(false);
        // The starting value is kept so GoDelay can reset the counter for the next run.
        savedCount = countdownTime;
    }

    //START
    public void StartCountdown()
    {

        //We expect the request to be set to 3 here
        TimeSpot.color = backgroundColors[countdownTime - 1];
        // The color lists need at least countdownTime entries, e.g. 3 for a count of 3.
        timerCircle.color = fillColors[countdownTime - 1];

        counter.text = countdownTime.ToString();

        StartCoroutine(Barfiller());
    }
    public void RemoveCount()
    {
        countdownTime -= 1;

        if (countdownTime > 0)
        {

            TimeSpot.color = backgroundColors[countdownTime - 1];
            timerCircle.color = fillColors[countdownTime - 1];

            counter.text = countdownTime.ToString();
            StartCoroutine(Barfiller());
        }
        else
        {
            StartCoroutine(GoDelay());
        }
    }

    IEnumerator GoDelay()
    {
        TimeSpot.gameObject.SetActive(false);
        goText.SetActive(true);
        // The counter is reset before the wait so a later StartCountdown begins from the full
        // count.
        countdownTime = savedCount;

        yield return new WaitForSeconds(1f);
        StateManager.instance.ChangeState(nextState);
        goText.SetActive(false);

        // The number display comes back 0.7 seconds after the state change.
        yield return new WaitForSeconds(0.7f);
        TimeSpot.gameObject.SetActive(true);
    }

    IEnumerator Barfiller()
    {
        yield return null;

        float elapsedTime = 0f;
        while (elapsedTime < loadingTime)
        {
            // At half speed the ring takes twice loadingTime in seconds, e.g. 4 seconds when
            // loadingTime is 2.
            elapsedTime += Time.deltaTime * 0.5f;//at half speed
            timerCircle.fillAmount = curve.Evaluate(elapsedTime / loadingTime);
            yield return new WaitForEndOfFrame();
        }
        RemoveCount();
    }
}
