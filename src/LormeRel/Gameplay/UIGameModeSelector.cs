/*
 * A mode button that caches its own Image color at Start. On selection it tints the two shared
 * indicator images with that color and sets the game mode on GameplayManager, which also saves it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LormeRel.Gameplay
{
    public class UIGameModeSelector : MonoBehaviour
    {
        public Image gameModeColor;
        public Image playModeColor;

        private Color myGameModeColor;

        public GameMode gameMode;

        private void Start()
        {
            myGameModeColor = GetComponent<Image>().color;
        }

        public void GameModeSelector()
        {
            gameModeColor.color = myGameModeColor;
            playModeColor.color = myGameModeColor;
            GameplayManager.instance.SetGameMode(gameMode);
        }

        public Color GetButtonColor()
        {
            return myGameModeColor;
        }
    }
}
