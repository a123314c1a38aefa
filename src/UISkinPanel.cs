/*
 * Builds the skin store once the save profile has loaded. It makes one button from
 * skinButtonPrefab for each gulpie and dino skin and puts it in a grid chosen by the skin's
 * category string. Each button also adds to that grid's count. The five grid parents are then
 * stacked downward from startingYPosition, each taking its rows of three plus panelPadding. Grids
 * with no buttons are hidden. The total height sizes contentPanel, and updateSkinIcons is raised
 * last so listeners can refresh the selected icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LormeRel.Gameplay;

public class UISkinPanel : MonoBehaviour
{
    public delegate void UpdateSkinIcons();

    public GameObject skinButtonPrefab;
    public RectTransform contentPanel;

    [Space(5f)]
    public RectTransform gulpieBasicPanelParent;
    public GridLayoutGroup gulpieBasicPanel;
    [Space(5f)]
    public RectTransform gulpieAnimalPanelParent;
    public GridLayoutGroup gulpieAnimalPanel;
    [Space(5f)]
    public RectTransform gulpieCountryPanelParent;
    public GridLayoutGroup gulpieCountryPanel;
    [Space(5f)]
    public RectTransform dinoBasicPanelParent;
    public GridLayoutGroup dinoBasicPanel;
    [Space(5f)]
    public RectTransform dinoRarePanelParent;
    public GridLayoutGroup dinoRarePanel;

    /// <summary>
    /// Buttons placed in each grid; they decide the grid's row count and whether it is shown.
    /// </summary>
    private int gulpieBasicCount;
    private int gulpieAnimalCount;
    private int gulpieCountryCount;
    private int dinoBasicCount;
    private int dinoRareCount;

    /// <summary>
    /// Layout values in the content's local units: the height of one button row, the gap below each
    /// grid, and the local Y of the first shown grid.
    /// </summary>
    public float buttonHeight = 250.0f;
    public float panelPadding = 50.0f;
    public float startingYPosition = -85.0f;

    public event UpdateSkinIcons updateSkinIcons;

    public void PopulateStore()
    {
        // Until the profile has loaded, the method calls itself by name every 0.1 seconds and
        // builds nothing.
        if (!SaveManager.instance.loadedProfile)
        {
            Invoke("PopulateStore", 0.1f);
            Debug.Log("*** Skin Store: Waiting for save file");
            return;
        }

        float currentY = startingYPosition;
        int row = 1;
        SaveManager.instance.LoadSkins();

        List<SkinManager.Skin> skinList = SkinManager.instance.gulpieSkins;
        for (int i = 0; i < skinList.Count; i++)
        {
            // Category strings must match exactly. Any other value is only logged, and that skin
            // gets no button.
            switch (skinList[i].catergory)
            {
                case "Basic":
                    GameObject skinButtonBasic = Instantiate(skinButtonPrefab, gulpieBasicPanel.gameObject.transform);
                    // Buttons are shrunk to 90% of their scale inside the grid.
                    skinButtonBasic.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    skinButtonBasic.GetComponent<UISkinButton>().InitButton(skinList[i], SkinManager.SkinType.GULPIE, this);
                    gulpieBasicCount++;
                    break;

                case "Animal":
                    GameObject skinButtonAnimal = Instantiate(skinButtonPrefab, gulpieAnimalPanel.gameObject.transform);
                    skinButtonAnimal.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    skinButtonAnimal.GetComponent<UISkinButton>().InitButton(skinList[i], SkinManager.SkinType.GULPIE, this);
                    gulpieAnimalCount++;
                    break;

                case "Region":
                    GameObject skinButtonCountry = Instantiate(skinButtonPrefab, gulpieCountryPanel.gameObject.transform);
                    skinButtonCountry.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    skinButtonCountry.GetComponent<UISkinButton>().InitButton(skinList[i], SkinManager.SkinType.GULPIE, this);
                    gulpieCountryCount++;
                    break;

                default:
                    Debug.Log("Skin Catergory does not exist: " + skinList[i].catergory );
                    break;
            }
        }

        // A grid with no buttons is hidden and leaves currentY as it is, so the next grid moves up
        // into its place.
        if (gulpieBasicCount == 0)
        {
            gulpieBasicPanelParent.gameObject.SetActive(false);
        }
        else
        {
            gulpieBasicPanelParent.localPosition = new Vector3( gulpieBasicPanelParent.localPosition.x, currentY, 0.0f );
            // Rows are the count divided by three, rounded up. With 7 buttons, 7/3 is 2 and the
            // remainder adds a row. currentY then drops by 3 * 250 + 50 = 800, so from -85 the
            // next grid starts at -885.
            row = gulpieBasicCount/ 3;
            if ((gulpieBasicCount % 3) != 0)
            {
                row += 1;
            }
            currentY -= (row * buttonHeight) + panelPadding;
        }

        if (gulpieAnimalCount == 0)
        {
            gulpieAnimalPanelParent.gameObject.SetActive(false);
        }
        else
        {
            gulpieAnimalPanelParent.localPosition = new Vector3(gulpieAnimalPanelParent.localPosition.x, currentY, 0.0f);
            row = gulpieAnimalCount / 3;
            if ((gulpieAnimalCount % 3) != 0)
            {
                row += 1;
            }
            currentY -= (row * buttonHeight) + panelPadding;
        }

        if (gulpieCountryCount == 0)
        {
            gulpieCountryPanelParent.gameObject.SetActive(false);
        }
        else
        {
            gulpieCountryPanelParent.localPosition = new Vector3(gulpieCountryPanelParent.localPosition.x, currentY, 0.0f);
            row = gulpieCountryCount / 3;
            if ((gulpieCountryCount % 3) != 0)
            {
                row += 1;
            }
            currentY -= (row * buttonHeight) + panelPadding;
        }

        // The dino grids carry on below the gulpie grids from the same currentY.
        skinList = SkinManager.instance.dinoSkins;
        for (int i = 0; i < skinList.Count; i++)
        {
            switch (skinList[i].catergory)
            {
                case "Dino":
                    GameObject skinButtonDino = Instantiate(skinButtonPrefab, dinoBasicPanel.gameObject.transform);
                    skinButtonDino.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    skinButtonDino.GetComponent<UISkinButton>().InitButton(skinList[i], SkinManager.SkinType.DINO, this);
                    dinoBasicCount++;
                    break;

                case "Rare Dino":
                    GameObject skinButtonRareDino = Instantiate(skinButtonPrefab, dinoRarePanel.gameObject.transform);
                    skinButtonRareDino.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    skinButtonRareDino.GetComponent<UISkinButton>().InitButton(skinList[i], SkinManager.SkinType.DINO, this);
                    dinoRareCount++;
                    break;

                default:
                    Debug.Log("Skin Catergory does not exist: " + skinList[i].catergory + " For skin: " + skinList[i].skinName);
                    break;
            }
        }

        if (dinoBasicCount == 0)
        {
            dinoBasicPanelParent.gameObject.SetActive(false);
        }
        else
        {
            dinoBasicPanelParent.localPosition = new Vector3(dinoBasicPanelParent.localPosition.x, currentY, 0.0f);
            row = dinoBasicCount / 3;
            if ((dinoBasicCount % 3) != 0)
            {
                row += 1;
            }
            currentY -= (row * buttonHeight) + panelPadding;
        }

        if (dinoRareCount == 0)
        {
            dinoRarePanelParent.gameObject.SetActive(false);
        }
        else
        {
            dinoRarePanelParent.localPosition = new Vector3(dinoRarePanelParent.localPosition.x, currentY, 0.0f);
            row = dinoRareCount / 3;
            if ((dinoRareCount % 3) != 0)
            {
                row += 1;
            }
            currentY -= (row * buttonHeight) + panelPadding;
        }

        // currentY is negative after stacking, so its negation is the total height. If only the
        // 7-button grid above were shown, the content would be 885 tall.
        contentPanel.sizeDelta = new Vector2(0.0f, currentY * -1.0f);

        // Raised after every button exists, so handlers see the full store.
        UpdateSelectedIcon();
    }

    /// <summary>
    /// Raises updateSkinIcons when it has any handler; with none, nothing happens.
    /// </summary>
    public void UpdateSelectedIcon()
    {
        if (updateSkinIcons != null)
            updateSkinIcons.Invoke();
    }
}
