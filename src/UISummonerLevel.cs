/*
 * Shows the summoner level reached by the saved session count against the thresholds in
 * GameplayManager.summonerLevels. It stores that level on GameplayManager and fills the XP bar
 * toward the next threshold.
 */
using LormeRel.Gameplay;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UISummonerLevel : MonoBehaviour
{
    public TextMeshProUGUI summonerLevelText;
    public TextMeshProUGUI xpBarText;
    public Image xpBarImage;

    public void UpdateSummonerLevel()
    {
        xpBarText.text = "";

        // Scans from the last threshold down and stops at the first one met; the level is that
        // index plus one. With thresholds 0, 5, 15 and 9 sessions, index 1 gives level 2 and a
        // fill of (9 - 5) / (15 - 5) = 0.4. At the last threshold the bar is full. If none is met,
        // the level text and bar stay as they were.
        for (int i = GameplayManager.instance.summonerLevels.Count - 1; i >= 0; i--)
        {
            if (SaveManager.instance.GetSessionCount() >= GameplayManager.instance.summonerLevels[i])
            {
                summonerLevelText.text = (i + 1).ToString();
                GameplayManager.instance.summonerLevel = (i + 1);

                float xpBarPercentage = -1.0f;
                if (i == GameplayManager.instance.summonerLevels.Count - 1)
                {
                    xpBarPercentage = 1.0f;
                }
                else
                {
                    float currentXp = SaveManager.instance.GetSessionCount() - GameplayManager.instance.summonerLevels[i];
                    float maxXp = GameplayManager.instance.summonerLevels[i + 1] - GameplayManager.instance.summonerLevels[i];

                    xpBarPercentage = currentXp / maxXp;
                }

                xpBarImage.fillAmount = xpBarPercentage;
                break;
            }
        }
    }
}
