using UnityEngine;
using LormeRel.Gameplay;

/// <summary>
/// A lobby power-up button, beside its CheckAmount and UIButtonActivator; CheckAmount's true event
/// calls ActivatePowerUp once the power-up is paid for or free.
/// </summary>
public class UIPowerUPController : MonoBehaviour
{
    public GameplayManager.Powerups powerUp;

    private UIButtonActivator buttonActivator;

    private void Awake()
    {
        buttonActivator = GetComponent<UIButtonActivator>();
    }

    /// <summary>
    /// Applies the power-up and greys the button out, so it is used once per round.
    /// </summary>
    public void ActivatePowerUp()
    {
        GameplayManager.instance.UsePowerUp(powerUp);
        buttonActivator.DisableButton();
    }

    public void ResetButton()
    {
        buttonActivator.EnableButton();
    }
}
