using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LormeRel.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gameplay HUD: timer, kills and name, ranking bars, XP and solo progress, pop-ups, the
/// eaten screen and the power-up chest.
/// </summary>
public class UIReference : MonoBehaviour
{
    public static UIReference instance;

    [Header("--- Texts ---")]
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI playerKillsText;
    public TextMeshProUGUI playerNameText;
    public Color timerFlashColor = new Color(1f, 0f, 0f);
    public float timerWarningTime = 10f;
    public float timerFlashInterval = 0.5f;

    [Header("--- Ranking ---")]
    public GameObject rankingPanel;
    public List<RankBar> rankBars = new List<RankBar>();

    [Header("--- Progress ---")]
    public Image xpFill;
    public Image soloFill;
    public TextMeshProUGUI soloText;

    [Header("--- Pop-ups ---")]
    public UIFloatingText killText;
    public UIFloatingText killingSpreeText;
    public UIFloatingText xpText;
    public UIFloatingText levelUpText;

    [Header("--- Screens ---")]
    public GameObject eatenScreen;
    public TextMeshProUGUI eatenByText;
    public TextMeshProUGUI eatenCountdownText;
    public GameObject powerupChest;

    private Color timerColor;
    private Coroutine timerFlash;
    private Coroutine eatenCountdown;

    [System.Serializable]
    public class RankBar
    {
        public GameObject barObject;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI expText;
        public Image fill;
    }

    private void Awake()
    {
        instance = this;
        // The timer's own colour is the one it returns to after flashing.
        timerColor = timerText.color;
    }

    #region Texts

    public void UpdateTimer(string timeText)
    {
        timerText.text = timeText;
    }

    /// <summary>
    /// Shows m:ss, e.g. 125 s as "2:05"; under timerWarningTime the timer starts flashing until
    /// StopTimerFlash.
    /// </summary>
    public void UpdateTimer(float seconds)
    {
        timerText.text = Mathf.Floor(seconds / 60).ToString("0") + ":" + Mathf.Floor(seconds % 60).ToString("00");

        if (seconds < timerWarningTime && timerFlash == null)
        {
            timerFlash = StartCoroutine(FlashTimer());
        }
    }

    IEnumerator FlashTimer()
    {
        bool flashOn = false;
        while (true)
        {
            flashOn = !flashOn;
            timerText.color = flashOn ? timerFlashColor : timerColor;
            yield return new WaitForSeconds(timerFlashInterval);
        }
    }

    public void StopTimerFlash()
    {
        if (timerFlash != null)
        {
            StopCoroutine(timerFlash);
        }
        timerFlash = null;
        timerText.color = timerColor;
    }

    public void UpdatePlayerKills(string killsText)
    {
        playerKillsText.text = killsText;
    }

    public void UpdatePlayerName(string playerName)
    {
        playerNameText.text = playerName;
    }

    #endregion

    #region Ranking

    public void EnableGameplayRanking()
    {
        rankingPanel.SetActive(true);
        // Brings back a third bar hidden in the last Battle round.
        for (int i = 0; i < rankBars.Count; i++)
        {
            rankBars[i].barObject.SetActive(true);
        }
    }

    public void DisableRank3Bar()
    {
        rankBars[2].barObject.SetActive(false);
    }

    /// <summary>
    /// Ranks by exp, highest first; Battle bots that are out (hidden) go last. Ties keep the
    /// list's order, so the player, in slot 0, wins them. Fills the bars with the top entities,
    /// each bar's fill relative to the leader, and crowns the leader.
    /// </summary>
    public void UpdateRanking(List<GameplayManager.EntityData> entities)
    {
        List<GameplayManager.EntityData> ordered = entities.OrderByDescending(e => e.entity.gameObject.activeSelf || GameplayManager.instance.gameMode != GameMode.Battle).ThenByDescending(e => e.entity.currentExp).ToList();

        for (int i = 0; i < ordered.Count; i++)
        {
            ordered[i].SetRank(i + 1);
        }

        GameplayEntity leader = ordered[0].entity;
        for (int i = 0; i < rankBars.Count && i < ordered.Count; i++)
        {
            GameplayEntity ent = ordered[i].entity;
            rankBars[i].nameText.text = ent.entityName;
            rankBars[i].expText.text = ent.currentExp.ToString();
            // Before anyone has exp the bars stay empty.
            rankBars[i].fill.fillAmount = leader.currentExp > 0 ? (float)ent.currentExp / leader.currentExp : 0f;
        }

        GameplayManager.instance.crown.CrownEntity(leader);
    }

    #endregion

    #region Progress

    public void UpdateXpBar(float progress)
    {
        xpFill.fillAmount = progress;
    }

    /// <summary>
    /// progress is the share of the city eaten, 0 to 1, shown as a whole percent.
    /// </summary>
    public void UpdateSoloModeProgress(float progress)
    {
        soloFill.fillAmount = progress;
        soloText.text = Mathf.Floor(progress * 100).ToString("0") + "%";
    }

    #endregion

    #region Pop-ups

    public void DisplayKill(string killMessage)
    {
        killText.DisplayText(killMessage);
    }

    public void DisplayKillingSpree(string spreeText)
    {
        killingSpreeText.DisplayText(spreeText);
    }

    public void DisplayXp(int xp)
    {
        xpText.DisplayText("+" + xp + " XP");
    }

    public void LevelUp()
    {
        levelUpText.DisplayText("Level Up!");
    }

    #endregion

    #region Screens

    public void GetEaten(string eaterName, int seconds)
    {
        eatenScreen.SetActive(true);
        eatenByText.text = eaterName + " ate you!";

        if (eatenCountdown != null)
        {
            StopCoroutine(eatenCountdown);
        }
        eatenCountdown = StartCoroutine(EatenCountdown(seconds));
    }

    /// <summary>
    /// Shows seconds, seconds - 1, ... 1, one a second.
    /// </summary>
    IEnumerator EatenCountdown(int seconds)
    {
        for (int i = seconds; i > 0; i--)
        {
            eatenCountdownText.text = i.ToString();
            yield return new WaitForSeconds(1f);
        }
        eatenCountdown = null;
    }

    public void DisableEatenScreen()
    {
        if (eatenCountdown != null)
        {
            StopCoroutine(eatenCountdown);
        }
        eatenCountdown = null;
        eatenCountdownText.text = "";
        eatenScreen.SetActive(false);
    }

    public void GotPowerupChest()
    {
        powerupChest.SetActive(true);
    }

    /// <summary>
    /// Runs when the round ends (GameOver enter): a chest won this round becomes a random free
    /// power-up (0 speed, 1 size, 2 invincibility) for the next lobby's CheckQueuedPowerups.
    /// </summary>
    public void SettlePowerupChest()
    {
        if (GameplayManager.instance.GetAwardRandomPowerup())
        {
            GameplayManager.instance.QueueUpPowerUp(Random.Range(0, 3));
            GameplayManager.instance.SetAwardRandomPowerup(false);
        }
        powerupChest.SetActive(false);
    }

    /// <summary>
    /// Clears the HUD between rounds.
    /// </summary>
    public void DisableGameplayUI()
    {
        rankingPanel.SetActive(false);
        powerupChest.SetActive(false);
        DisableEatenScreen();
        StopTimerFlash();

        timerText.text = "";
        playerKillsText.text = "";
        soloText.text = "";
        xpFill.fillAmount = 0f;
        soloFill.fillAmount = 0f;
        for (int i = 0; i < rankBars.Count; i++)
        {
            rankBars[i].nameText.text = "";
            rankBars[i].expText.text = "";
            rankBars[i].fill.fillAmount = 0f;
        }
    }

    #endregion
}
