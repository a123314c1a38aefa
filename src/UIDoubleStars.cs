/*
 * Holds star, sound and wallet amounts for a second reward, and fires rewardEvent and logs an
 * analytics event when it is claimed.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIDoubleStars : MonoBehaviour
{
    [SerializeField]
    private UnityEvent rewardEvent = new UnityEvent();

    private UIStarController starController;
    private AudioController audioController;

    // Start is called before the first frame update
    void Start()
    {
        starController = GetComponent<UIStarController>();
        audioController = GetComponent<AudioController>();
    }

    /// <summary>
    /// Only sets values on the controllers fetched in Start, so Start must have run first.
    /// </summary>
    public void SetDoubleStar(int star, int wallet, Transform loc)
    {
        starController.starCount = star;
        audioController.repeatTime = star;
        starController.walletCount = wallet;
        starController.overrideLocation = loc;
    }

    public void RewardDoubleStars()
    {
        rewardEvent.Invoke();
        AmplitudeManager.instance.LogEvent("Double_Stars_Claimed");
    }

}
