/*
 * Starts a star burst from UIStarBurstManager at this object, or at overrideLocation when one is
 * set, passing starCount and walletCount.
 */
using UnityEngine;
using UnityEngine.UI;
using LormeRel.Collectibles;
using TMPro;

public class UIStarController : MonoBehaviour
{
    public int starCount;
    public int walletCount;

    private Button rewardStarButton;
    // Optional override location
    public Transform overrideLocation;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void rewardStars()
    {
        if (overrideLocation == null)
        {
            UIStarBurstManager.instance.spawnLocation(this.transform, starCount, walletCount);
        }
        else
        {
            UIStarBurstManager.instance.spawnLocation(overrideLocation, starCount, walletCount);
        }
        // Cleared after each burst, so a second call passes 0 for the wallet unless it is set
        // again.
        walletCount = 0;

    }
}
