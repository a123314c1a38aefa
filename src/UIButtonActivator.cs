/*
 * Makes a button look and act disabled by tinting every Image and TextMeshProUGUI under this
 * object, and re-enables it by restoring their recorded colors. Start rebuilds the lists from the
 * components it finds and records each color in a parallel list. DisableButton and EnableButton
 * therefore need Start to have run first, and they need the lists to keep the same order. Both
 * methods can also switch the graphics off or on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIButtonActivator : MonoBehaviour
{
    public Color disableColor;
    public Color disableTextColor;

    private List<Color> imgColors = new List<Color>();
    private List<Color> txtColors = new List<Color>();

    [Tooltip("Plug in all the images that will look disabled")]
    public List<Image> images;
    [Tooltip("Plug in all the text that will look disabled")]
    public List<TextMeshProUGUI> texts;

    public Button clickableButton;

    void Start()
    {
        // Inspector entries are discarded so each color list lines up index by index with its
        // component list.
        images.Clear();
        texts.Clear();
        imgColors.Clear();
        txtColors.Clear();

        //Store components into lists
        images.AddRange(GetComponentsInChildren<Image>());
        // GetComponentsInChildren also finds components on this object, but skips inactive
        // children by default.
        texts.AddRange(GetComponentsInChildren<TextMeshProUGUI>());

        for (int i = 0; i < images.Count; i++)
        {
            // imgColors[i] holds the starting color of images[i]; EnableButton restores from it.
            imgColors.Add(images[i].color);
        }

        for (int i = 0; i < texts.Count; i++)
        {
            txtColors.Add(texts[i].color);
        }

        // This overwrites any Inspector value with the Button on this object.
        clickableButton = this.GetComponent<Button>();
    }

    public void DisableButton(bool hide = false)
    {
        for (int i = 0; i < images.Count; i++)
        {
            images[i].color = disableColor;
        }

        for (int i = 0; i < texts.Count; i++)
        {
            texts[i].color = disableTextColor;
        }

        clickableButton.interactable = false;

        // With hide true the graphics are also switched off, not just greyed out.
        if (hide == true)
        {
            for (int i = 0; i < images.Count; i++)
            {
                images[i].enabled = false;
            }

            for (int i = 0; i < texts.Count; i++)
            {
                texts[i].enabled = false;
            }
        }

        Debug.Log("disable button " + hide);
    }
    /// <summary>
    /// hide defaults to true here, so a plain call also turns back on graphics hidden by
    /// DisableButton(true).
    /// </summary>
    public void EnableButton(bool hide = true)
    {
        for (int i = 0; i < images.Count; i++)
        {
            images[i].color = imgColors[i];
        }

        for (int i = 0; i < texts.Count; i++)
        {
            texts[i].color = txtColors[i];
        }

        clickableButton.interactable = true;

        if (hide == true)
        {
            for (int i = 0; i < images.Count; i++)
            {
                images[i].enabled = true;
            }

            for (int i = 0; i < texts.Count; i++)
            {
                texts[i].enabled = true;
            }
        }
        Debug.Log("enable button " + hide);
    }

}
