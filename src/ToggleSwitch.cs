/*
 * Swaps a UI image between an on and an off sprite to match a Toggle's isOn value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSwitch : MonoBehaviour
{
    public Toggle myToggle;
    public Image toggleImageComponent;

    public Sprite toggleOn;
    public Sprite toggleOff;

    public void myToggleState ()
    {
        // Takes the value from the toggle itself instead of from an argument.
        changeToggler(myToggle.isOn);
    }

    public void changeToggler (bool value)
    {
        if (value == true)
        {
            toggleImageComponent.sprite = toggleOn;
        } else
        {
            toggleImageComponent.sprite = toggleOff;
        }
    }
}
