using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using LormeRel.Gameplay;
using UnityEngine.Events;

public class UIBattleSummary : MonoBehaviour
{
    public TextMeshProUGUI completionText;
    public TextMeshProUGUI starCount;
    public TextMeshProUGUI consumeText;
    public TextMeshProUGUI playerRank;
    public TextMeshProUGUI starsRewarded;

    [Space(10)]
    public float delay;

    private UIStarController starController;
    private AudioController audioController;

    [SerializeField]
    private UnityEvent rewardEvent = new UnityEvent();

    [Space(10)]
    public UIDoubleStars doubleStars;

    private void Start()
    {
        starController = GetComponent<UIStarController>();
        audioController = GetComponent<AudioController>();
    }

    public void UpdateBattleSummary()
    {
        //Hard check that the player has a ranking attached. If there are no bots, they're first place
        if (GameplayManager.instance.entitiesInPlay[0].entityRanking == -1)
        {
            GameplayManager.instance.entitiesInPlay[0].SetRank(GameplayManager.instance.entitiesInPlay.Count);
        }

        //check if the game is still in play = victory or loss
        if (GameplayManager.instance.GetActiveBots() == 0 || GameplayManager.instance.entitiesInPlay[0].entityRanking == 1)
        {
            completionText.text = "VICTORY!";
            consumeText.text = "";
        }
        else //YOU LOST
        {

            completionText.text = "LOST!";
            // The name of whoever ate the player is shown only when one is set; otherwise the line
            // stays blank.
            if (GameplayManager.instance.entitiesInPlay[0].entity.eatenBy != "")
            {
                consumeText.text = GameplayManager.instance.entitiesInPlay[0].entity.eatenBy + " ate you up!";
            }
            else
            {
                consumeText.text = "";
            }
        }

        playerRank.text = (GameplayManager.instance.entitiesInPlay[0].entityRanking).ToString();
        // Any rank past 3 takes "th", so 11, 12 and 13 read correctly but 21 reads "21th".
        switch (GameplayManager.instance.entitiesInPlay[0].entityRanking)
        {
            case 1:
                playerRank.text = playerRank.text + "st";
                break;
            case 2:
                playerRank.text = playerRank.text + "nd";
                break;
            case 3:
                playerRank.text = playerRank.text + "rd";
                break;
            default:
                playerRank.text = playerRank.text + "th";
                break;
        }

        // rewardLevels is indexed by rank minus one, so it needs at least as many entries as there
        // are entities, and a rank of 0 would index -1.
        starCount.text = "+ " + GameplayManager.instance.rewardLevels[GameplayManager.instance.entitiesInPlay[0].entityRanking - 1].ToString();

        int stars = GameplayManager.instance.rewardLevels[GameplayManager.instance.entitiesInPlay[0].entityRanking - 1];
        starsRewarded.text = stars.ToString();

        starController.starCount = stars;
        starController.walletCount = stars;
        audioController.repeatTime = stars;


        // Above 18 the animated stars and sounds are capped at 18, while the wallet still gets the
        // full amount, e.g. 30 stars gives 18 animated and 30 to the wallet.
        if (stars > 18)
        {
            starController.starCount = 18;
            audioController.repeatTime = 18;
        }

        //Time to call the event
        RewardingEvent();

        //You must use this method to set the double stars!
        doubleStars.SetDoubleStar(starController.starCount, starController.walletCount, starController.overrideLocation);
    }

    public void RewardingEvent()
    {
        StartCoroutine(Reward());
    }
    /// <summary>
    /// The reward event is held back by delay seconds so the summary shows first.
    /// </summary>
    IEnumerator Reward()
    {
        yield return new WaitForSeconds(delay);
        rewardEvent.Invoke();
    }

}
