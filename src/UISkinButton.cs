using UnityEngine;
using UnityEngine.UI;
using TMPro;
using LormeRel.Gameplay;

/// <summary>
/// One skin in the store. A click buys the skin when it is locked and affordable, and equips it
/// once owned.
/// </summary>
public class UISkinButton : MonoBehaviour
{
    public Image iconImage;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI priceText;
    public GameObject selectedMark;

    private SkinManager.Skin skin;
    private SkinManager.SkinType skinType;
    private UISkinPanel skinPanel;

    public void InitButton(SkinManager.Skin newSkin, SkinManager.SkinType newSkinType, UISkinPanel panel)
    {
        skin = newSkin;
        skinType = newSkinType;
        skinPanel = panel;

        iconImage.sprite = skin.storeIcon;
        nameText.text = skin.skinName;
        UpdatePrice();

        skinPanel.updateSkinIcons += UpdateSelected;
        GetComponent<Button>().onClick.AddListener(SelectSkin);
    }

    private void UpdatePrice()
    {
        if (skin.locked)
        {
            priceText.text = skin.price.ToString();
        }
        else
        {
            priceText.text = "Owned";
        }
    }

    /// <summary>
    /// Shows the mark when this is the saved skin of the saved character (0 gulpie, 1 dino).
    /// </summary>
    private void UpdateSelected()
    {
        int characterNum = skinType == SkinManager.SkinType.DINO ? 1 : 0;
        selectedMark.SetActive(SaveManager.instance.GetCharacterNum() == characterNum
            && SaveManager.instance.GetSkinName() == skin.skinName);
    }

    private void SelectSkin()
    {
        if (skinType == SkinManager.SkinType.GULPIE)
        {
            SkinManager.instance.UnlockGulpieSkin(skin.skinName);
        }
        else
        {
            SkinManager.instance.UnlockDinoSkin(skin.skinName);
        }

        UpdatePrice();
        skinPanel.UpdateSelectedIcon();
    }
}
