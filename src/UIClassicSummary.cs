/*
 * Fills an end-of-round summary with the player's placing and ordinal suffix, the stars for that
 * placing and one leaderboard row per ranking controller. It reads entitiesInPlay from
 * GameplayManager and treats index 0 as the player. It looks up rewardLevels by rank minus one.
 * The star amount then goes to the UIStarController, AudioController and UIDoubleStars on this
 * object, and rewardEvent fires after the delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using LormeRel.Gameplay;
using UnityEngine.Events;

public class UIClassicSummary : MonoBehaviour
{
    public TextMeshProUGUI starCount;
    public TextMeshProUGUI playerRank;

    public List<UIPlayerRankingController> playerRankingControllers;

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

    public void UpdateClassicSummary()
    {
        //Hard check that the player has a ranking attached. If there are no bots, they're first place
        if (GameplayManager.instance.entitiesInPlay[0].entityRanking == -1)
        {
            // Using the count makes an unranked player last, e.g. 5 entities gives 5th, while a
            // player alone gets 1st.
            GameplayManager.instance.entitiesInPlay[0].SetRank(GameplayManager.instance.entitiesInPlay.Count);
        }

        // rewardLevels needs an entry for every possible rank, e.g. rank 2 reads index 1.
        int stars = GameplayManager.instance.rewardLevels[GameplayManager.instance.entitiesInPlay[0].entityRanking - 1];
        starCount.text = "+ " + stars.ToString();

        playerRank.text = GameplayManager.instance.entitiesInPlay[0].entityRanking.ToString();
        // Only ranks 1 to 3 get a special suffix; every other value gets th.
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

        List<GameplayManager.EntityData> foundRankings = GameplayManager.instance.entitiesInPlay;

        // Row i shows whichever entity holds rank i + 1 and the reward rewardLevels[i]. Rows with
        // no matching entity are left as they were.
        for (int i = 0; i < playerRankingControllers.Count; i++)
        {
            for (int j = 0; j < foundRankings.Count; j++)
            {

                if (foundRankings[j].entityRanking  == (i + 1))//+1 is needed cause we are 0 based
                {
                    playerRankingControllers[i].SetPlayerRank(i + 1);
                    playerRankingControllers[i].SetPlayerName(foundRankings[j].entity.entityName);
                    playerRankingControllers[i].SetPlayerExp(foundRankings[j].entity.currentExp);
                    playerRankingControllers[i].SetPlayerStars(GameplayManager.instance.rewardLevels[i]);

                    //we highlight the selected ranking
                    if (j == 0)
                    {
                        playerRankingControllers[i].HighlightRanking();
                        break;
                    }
                    break;
                }
            }
        }

        starController.starCount = stars;
        starController.walletCount = stars;
        audioController.repeatTime = stars;

        // Above 18 the animation and sound are capped while the wallet keeps the full amount, e.g.
        // 25 stars animates 18 and adds 25.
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

    /// <summary>
    /// The summary methods call this; it waits delay seconds before invoking rewardEvent.
    /// </summary>
    public void RewardingEvent()
    {
        StartCoroutine(Reward());
    }
    IEnumerator Reward()
    {
        yield return new WaitForSeconds(delay);
        rewardEvent.Invoke();
    }

    /// <summary>
    /// Clears every leaderboard row by calling ResetRanking on each controller.
    /// </summary>
    public void ResetRanking ()
    {
        for (int i = 0; i < playerRankingControllers.Count; i++)
        {
            playerRankingControllers[i].ResetRanking();
        }
    }

}
