/*
 * Hides a buy button once the REMOVEADS flag on IronSourceManager is true.
 */
using UnityEngine;

public class UIAdButtonRemover : MonoBehaviour
{
    public GameObject buyButton;

    public void DeactivateTheBuyButton ()
    {
        if (IronSourceManager.REMOVEADS == true)
        {
            buyButton.SetActive(false);
        }
    }
}
