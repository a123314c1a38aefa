/*
 * Plays speed and invincibility visual effects on a gameplay entity. The effects come from two
 * growable pools, and other code reaches this manager through the instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using LormeRel.City;

namespace LormeRel.Gameplay
{
    public class PowerupEffectManager : MonoBehaviour
    {
        public static PowerupEffectManager instance;

        [Header("---- Effect Prefabs ----")]
        public GameObject speedBoostEffectPrefab;
        public GameObject invincibilityEffectPrefab;

        [Header("---- Pooled Effect ----")]
        public List<PowerupEffect> speedBoostEffects = new List<PowerupEffect>();
        public List<PowerupEffect> invincibilityEffects = new List<PowerupEffect>();

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Reuses the first pooled effect whose inUse is false. If every one is busy, a new prefab
        /// instance is started and appended to the pool. SIZE and NONE play nothing.
        /// </summary>
        public void PlayEffect(GameplayManager.Powerups powerUp, GameplayEntity effectTarget)
        {
            switch (powerUp)
            {
                case GameplayManager.Powerups.SPEED:
                    for (int i = 0; i < speedBoostEffects.Count; i++)
                    {
                        if (!speedBoostEffects[i].inUse)
                        {
                            speedBoostEffects[i].UseEffect(effectTarget);
                            return;
                        }
                    }

                    PowerupEffect speedEffect = Instantiate(speedBoostEffectPrefab).GetComponent<PowerupEffect>();
                    speedEffect.UseEffect(effectTarget);
                    speedBoostEffects.Add(speedEffect);
                    break;
                case GameplayManager.Powerups.INVINCIBLE:
                    for (int i = 0; i < invincibilityEffects.Count; i++)
                    {
                        if (!invincibilityEffects[i].inUse)
                        {
                            invincibilityEffects[i].UseEffect(effectTarget);
                            return;
                        }
                    }

                    PowerupEffect invincibilityEffect = Instantiate(invincibilityEffectPrefab).GetComponent<PowerupEffect>();
                    invincibilityEffect.UseEffect(effectTarget);
                    invincibilityEffects.Add(invincibilityEffect);
                    break;
                default:
                    break;
            }
        }
    }
}
