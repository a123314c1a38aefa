/*
 * Restores the saved mode choice by calling GameModeSelector on the first selector whose game
 * mode, as an int, equals the value read from SaveManager. With no match, nothing changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LormeRel.Gameplay
{
    public class UIPlayPanel : MonoBehaviour
    {
        public List<UIGameModeSelector> gameModeSelectors = new List<UIGameModeSelector>();
        public Image playButtonImage;

        public void UpdatePlayPanel()
        {
            int gameModeNum = SaveManager.instance.GetGameMode();

            for (int i = 0; i < gameModeSelectors.Count; i++)
            {
                if ((int)gameModeSelectors[i].gameMode == gameModeNum)
                {
                    gameModeSelectors[i].GameModeSelector();
                    return;
                }
            }
        }
    }
}
