/*
 * Shows one character from an array at a time and cycles to the next with a screen-corner button.
 */
using UnityEngine;

public class Swapper : MonoBehaviour
{
    public GameObject[] character;
    public int index;
    public Texture btn_tex;

    void Awake()
    {
        foreach (var item in character)
            item.SetActive(false);

        // Awake always shows element 0, whatever index holds.
        character[0].SetActive(true);
    }
    private void OnGUI()
    {
        if (GUI.Button(new Rect(Screen.width - 100, 0, 100, 100), btn_tex))
        {
            character[index].SetActive(false);
            index++;
            // Wraps past the end: with 3 characters, index 2 becomes 0.
            index = index % character.Length;
            character[index].SetActive(true);
        }
    }
}
