/*
 * Shows one player's rank, name, experience and stars as text in a ranking row, each written by
 * its own setter, with a highlight object that can mark the row.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// One row of the classic summary's ranking table.
/// </summary>
public class UIPlayerRankingController : MonoBehaviour
{
    public TextMeshProUGUI rankText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI expText;
    public TextMeshProUGUI starsText;
    public GameObject highlight;

    public void SetPlayerRank(int rank)
    {
        rankText.text = rank.ToString();
    }

    public void SetPlayerName(string playerName)
    {
        nameText.text = playerName;
    }

    public void SetPlayerExp(int exp)
    {
        expText.text = exp.ToString();
    }

    public void SetPlayerStars(int stars)
    {
        starsText.text = stars.ToString();
    }

    /// <summary>
    /// Marks the player's own row.
    /// </summary>
    public void HighlightRanking()
    {
        highlight.SetActive(true);
    }

    /// <summary>
    /// Blanks all four texts and hides the highlight, so a reused row shows nothing of its previous
    /// player until it is set again.
    /// </summary>
    public void ResetRanking()
    {
        rankText.text = "";
        nameText.text = "";
        expText.text = "";
        starsText.text = "";
        highlight.SetActive(false);
    }
}
