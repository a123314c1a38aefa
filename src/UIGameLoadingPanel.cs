using UnityEngine;
using UnityEngine.UI;

public class UIGameLoadingPanel : MonoBehaviour
{
    //This is for utilizing the saved powerups assigned before the start of the 
    //gameplay loading scene
    //It also uses it to determine if the player is playing Solo mode or Classic / Battle and
    //can enable the invisibility powerup

    public CheckAmount sizePowerup;
    public CheckAmount speedPowerup;
    public CheckAmount invincibilityPowerup;
    private UIPowerUPController sizeButton;
    private UIPowerUPController speedButton;
    private UIPowerUPController invincibilityButton;

    // Start is called before the first frame update
    void Start()
    {
        sizeButton = sizePowerup.gameObject.GetComponent<UIPowerUPController>();
        speedButton = speedPowerup.gameObject.GetComponent<UIPowerUPController>();
        invincibilityButton = invincibilityPowerup.gameObject.GetComponent<UIPowerUPController>();
    }   

    //This method is called by the UI_Logic upon entering the GameLobby State Enter
    public void CheckQueuedPowerups ()
    {
        sizeButton.ResetButton();
        speedButton.ResetButton();
        invincibilityButton.ResetButton();

        //First, we need to check if this is a solo game mode and if so, disable the invincibility button
        if (LormeRel.Gameplay.GameplayManager.instance.gameMode == LormeRel.Gameplay.GameMode.Solo)
        {
            invincibilityButton.gameObject.SetActive(false);
        } else
        {
            invincibilityButton.gameObject.SetActive(true);
            //Next, we check for the powerups, starting with the invisibility
            if (SaveManager.instance.GetFreeInvisibilityCount() > 0)
            {
                invincibilityPowerup.FreePowerUp();
                // Free counts are set to 0, not decreased by one, so one use clears all the saved
                // free uses.
                SaveManager.instance.SetFreeInvisibilityCount(0);
            }
        }


        //Afterwards, we check the Boost Size Powerup
        if (SaveManager.instance.GetFreeBoostSizeCount() > 0)
        {
            sizePowerup.FreePowerUp();
            SaveManager.instance.SetFreeBoostSizeCount(0);
        }

        //Lastly, we check the Boost Speed Powerup
        if (SaveManager.instance.GetFreeBoostSpeedCount() > 0)
        {
            speedPowerup.FreePowerUp();
            SaveManager.instance.SetFreeBoostSpeedCount(0);
        }

    }

}
