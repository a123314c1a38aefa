using System.Collections.Generic;
using UnityEngine;
using LormeRel.Gameplay;

namespace LormeRel.AI
{
    /// <summary>
    /// Singleton over the scene's bots: shows or hides them, dresses and places them for a round,
    /// and sets them going.
    /// </summary>
    public class BotManager : MonoBehaviour
    {
        public static BotManager instance;

        public List<Bot> bots = new List<Bot>();
        public List<string> botNames = new List<string>();

        private void Awake()
        {
            instance = this;
        }

        public void ToggleBots(bool state)
        {
            for (int i = 0; i < bots.Count; i++)
            {
                bots[i].gameObject.SetActive(state);
            }
        }

        /// <summary>
        /// Activates the first count bots, so active bots come first in the list as
        /// GameplayManager.SetUpGame expects. spawnPoints[0] is the player's, so bots use the
        /// others, wrapping round when there are fewer than bots.
        /// </summary>
        public void SpawnBots(int count, List<Transform> spawnPoints, float difficulty)
        {
            count = Mathf.Min(count, bots.Count);
            // Consecutive names from a random start, so no two bots share one while names last.
            int firstName = Random.Range(0, botNames.Count);

            for (int i = 0; i < count; i++)
            {
                Bot bot = bots[i];
                bot.gameObject.SetActive(true);
                bot.entityName = botNames[(firstName + i) % botNames.Count];

                bot.SelectCharacter(Random.Range(0, bot.characterSets.Count));
                List<SkinManager.Skin> skins = bot.selectedCharacterNum == 0 ? SkinManager.instance.gulpieSkins : SkinManager.instance.dinoSkins;
                bot.SetSkin(skins[Random.Range(0, skins.Count)].skinMaterial);

                bot.PlaceBot(spawnPoints[1 + i % (spawnPoints.Count - 1)].position);
                bot.difficulty = difficulty;
                GameplayManager.instance.AssignPointers(bot);
            }

            GameplayManager.instance.SetBotCount(count);
        }

        public void StartBots()
        {
            for (int i = 0; i < bots.Count; i++)
            {
                if (bots[i].gameObject.activeSelf)
                {
                    bots[i].active = true;
                }
            }
        }
    }
}
