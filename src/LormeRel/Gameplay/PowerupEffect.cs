/*
 * Shows one powerup on an entity. UseEffect runs onEvent, parents the object at the entity's
 * origin and adds it to the entity's powerupEffects. ResetEffect runs offEvent and detaches it to
 * the scene root.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LormeRel.Gameplay
{
    public class PowerupEffect : MonoBehaviour
    {
        public bool inUse;
        public GameplayManager.Powerups powerupType;
        public UnityEvent onEvent;
        public UnityEvent offEvent;
        private GameplayEntity targetEntity;

        public void ResetEffect()
        {
            offEvent.Invoke();
            inUse = false;
            targetEntity = null;
            // ResetEffect leaves the entity's list untouched; GameplayEntity removes or clears the
            // entry itself.
            this.transform.parent = null;
            this.transform.localScale = Vector3.one;
        }

        public void UseEffect(GameplayEntity gameplayEntity)
        {
            onEvent.Invoke();
            inUse = true;
            targetEntity = gameplayEntity;
            targetEntity.powerupEffects.Add(this);
            this.transform.parent = gameplayEntity.transform;
            this.transform.localPosition = Vector3.zero;
            this.transform.localScale = Vector3.one;
        }
    }
}
