/*
 * Animates a fill bar and a rising label to a completion percentage, then picks a star reward from
 * the fraction reached. showProgress turns a 0 to 100 value into a 0 to 1 fill target and a label
 * height. FillProgress eases both in through the curve while it updates the percent texts. When
 * the animation ends, it sets the star, wallet and sound counts, shows the reward, passes the
 * amounts to UIDoubleStars and invokes rewardEvent. Start must run before showProgress because it
 * fetches the star and audio controllers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using LormeRel.Gameplay;

public class UICompletionProgress : MonoBehaviour
{
    //The Variables
    [Space(10)]
    public AnimationCurve curve;

    [SerializeField]
    private UnityEvent rewardEvent = new UnityEvent();

    public RectTransform userProgress;
    public Image fillBar;
    public TextMeshProUGUI percentText;
    public TextMeshProUGUI verbiageText;
    public TextMeshProUGUI starRewardText;
    public Image starImage;

    [Space(10)]
    public UIDoubleStars doubleStars;

    public float targetPercent = 100.0f;
    public float riseSpeed = 0.25f;

    private UIStarController starController;
    private AudioController audioController;

    void Start()
    {
        starController = GetComponent<UIStarController>();
        audioController = GetComponent<AudioController>();

        starRewardText.text = "";
        // A zero duration makes the star icon vanish at once.
        starImage.CrossFadeAlpha(0, 0, true);
    }

    public void showProgress()
    {
        // showProgress treats this value as a percentage and divides it by 100.
        showProgress(GameplayManager.instance.GetSoloCompletion());
    }

    //Called by the UI Logic to initiate the progress animation, feed in a target percentage to stop at if desired
    public void showProgress(float targetValue)
    {
        float fillTarget = targetValue / 100f;
        // The label height is 10 anchored units per percent plus 4, e.g. 60 gives a fill of 0.6
        // and a height of 604.
        float labelTarget = targetValue * 10f + 4f;

        starRewardText.text = "";
        starImage.CrossFadeAlpha(0, 0, true);

        StartCoroutine(FillProgress(fillTarget, labelTarget));
    }

    //Function that animates the progress of the player
    IEnumerator FillProgress(float fillTarget, float labelTarget)
    {
        yield return null;

        float elapsedTime = 0f;
        // elapsedTime climbs from 0 to 1 at riseSpeed per second, so the default 0.25 takes about
        // four seconds. The curve maps elapsedTime to the share of each target reached.
        while (elapsedTime < 1f)
        {
            elapsedTime += Time.deltaTime * riseSpeed;

            float fill = fillTarget * curve.Evaluate(elapsedTime);
            float labelY = labelTarget * curve.Evaluate(elapsedTime);

            fillBar.fillAmount = fill;
            userProgress.anchoredPosition = new Vector2(userProgress.anchoredPosition.x, labelY);
            // The 0% format multiplies by 100 and rounds, e.g. a fill of 0.604 shows 60%.
            percentText.text = string.Format("{0:0%}", fillBar.fillAmount);
            verbiageText.text = "You ate " + string.Format("{0:0%}", fillBar.fillAmount)
                + " of the city";
            yield return null;
        }

        //Time to determin the amount of stars we give out
        if (fillTarget < 0.25f)//up to 25
        {
            // The tiers test the fill target, not the bar's animated value, so the curve's end
            // value does not change the reward.
            starController.starCount = 1;
            starController.walletCount = 1;
            audioController.repeatTime = 1;
        }
        else if (fillTarget < 0.5f)//up to half
        {
            starController.starCount = 5;
            starController.walletCount = 5;
            audioController.repeatTime = 5;
        }
        else if (fillTarget < 0.75f) //up to three quarters
        {
            // From this tier up, the wallet amount is larger than the animated star count.
            starController.starCount = 8;
            starController.walletCount = 10;
            audioController.repeatTime = 8;
        }
        else if (fillTarget < 0.83f)
        {
            // For example, a target of 0.8 lands here: 10 animated stars and 25 to the wallet.
            starController.starCount = 10;
            starController.walletCount = 25;
            audioController.repeatTime = 10;
        }//5/6ths
        else if (fillTarget < 0.9f)
        {
            starController.starCount = 12;
            starController.walletCount = 50;
            audioController.repeatTime = 12;
        }// 9/10ths
        else if (fillTarget < 0.95f)
        {
            starController.starCount = 15;
            starController.walletCount = 75;
            audioController.repeatTime = 15;
        }//99/100ths
        else if (fillTarget < 0.99f)
        {
            starController.starCount = 17;
            starController.walletCount = 90;
            audioController.repeatTime = 17;
        } //OVER 99/100 I mean really, why didn't you just finish?
        else
        {
            // Targets of 0.99 and above, including anything over 1, get the top reward.
            starController.starCount = 20;
            starController.walletCount = 100;
            audioController.repeatTime = 20;
        }

        // The text shows the wallet amount, not the animated count.
        starRewardText.text = "+" + starController.walletCount;
        starImage.CrossFadeAlpha(1, 0.1f, true);
        //You MUST use this method to set the double stars!
        doubleStars.SetDoubleStar(starController.starCount, starController.walletCount, starController.overrideLocation);
        // This fires only after the animation and the reward setup are done.
        rewardEvent.Invoke();


    }

}
