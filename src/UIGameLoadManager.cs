/*
 * Shows a loading screen with the title, objective and color for the current game mode, then a
 * progress bar with changing messages, and finally changes the state to nextState. LoadProgress
 * sets the texts and starts Barfiller. Barfiller eases the bar through the curve over loadingTime,
 * scaled by riseSpeed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIGameLoadManager : MonoBehaviour
{
    //the amount of time to spend in the loading state
    public int loadingTime;
    public AnimationCurve curve;

    [Space(10)]
    public Image progressBar;
    public TextMeshProUGUI progressPercent;
    public TextMeshProUGUI gameModeTile;
    public TextMeshProUGUI gameModeObjective;
    public TextMeshProUGUI loadingProgressVerbiage;

    [Space(10)]
    public AppState nextState;

    [Space(10)]
    public List<string> loadingVerbiage;    

    [Space(10)]
    private float elapsedTime;

    [Space(10)]
    public List<Color> gameModeColors; // Classic, Battle, Solo

    public float riseSpeed = 0.25f;

    void Start()
    {
    }

    //This is where we set the message based on the current gameplay mode
    public void LoadProgress ()
    {
        // A mode not listed here leaves the title and objective as they were.
        switch (LormeRel.Gameplay.GameplayManager.instance.gameMode)
        {
            case LormeRel.Gameplay.GameMode.Classic:
                gameModeTile.color = gameModeColors[0];
                gameModeTile.text = "Classic Mode";
                gameModeObjective.text = "Get the best score before time runs out!";
                break;

            case LormeRel.Gameplay.GameMode.Battle:
                gameModeTile.color = gameModeColors[1];
                gameModeTile.text = "Battle Mode";
                gameModeObjective.text = "Be the last player standing";
                break;
            case LormeRel.Gameplay.GameMode.Solo:
                gameModeTile.color = gameModeColors[2];
                gameModeTile.text = "Solo Mode";
                gameModeObjective.text = "Eat 100 percent of the map in 2 minutes";
                break;
        }

        StartCoroutine(Barfiller());
    }

    IEnumerator Barfiller()
    {
        yield return null;

        elapsedTime = 0;

        while (elapsedTime < loadingTime)
        {
            // With riseSpeed at 0.25 the bar takes four seconds per unit of loadingTime, e.g. 12
            // seconds for a loadingTime of 3.
            elapsedTime += Time.deltaTime * riseSpeed;
            progressBar.fillAmount = curve.Evaluate(elapsedTime/loadingTime);
            yield return new WaitForEndOfFrame();
            // This is set after the frame wait, so the percent trails the bar by one frame.
            progressPercent.text = string.Format("{0:0%}", progressBar.fillAmount);

            //Also put in a checking for time that updates the verbiage
            if (elapsedTime < 1f)
            {
                // Messages switch on raw elapsedTime, not on progress: below 1, then between 1 and
                // 1.5, then the third. An elapsedTime of exactly 1 gets the third message, and
                // loadingVerbiage needs three entries.
                loadingProgressVerbiage.text = loadingVerbiage[0];
            } else if (elapsedTime > 1f && elapsedTime < 1.5)
            {
                loadingProgressVerbiage.text = loadingVerbiage[1];
            } else
            {
                loadingProgressVerbiage.text = loadingVerbiage[2];
            }
            
        }
        // Runs once, after the bar loop ends.
        StateManager.instance.ChangeState(nextState);

    }

}
