/*
 * Holds the shared state and behavior of a creature that eats buildings and other entities:
 * experience and level growth, timed powerups, character model choice and the eaten sequence. An
 * eater calls EatEntity or EatBuilding. A successful entity eat runs the victim's Eaten, which
 * disables its colliders, records its scale and rotation, and starts one of two coroutines
 * depending on the eater's character. When that sequence ends, the victim fires its eatTrigger,
 * which spawns a death marker and a sound. ResetEntity must run before levels can rise, because it
 * loads maxLevel and the level targets from GameplayManager.expLevels.
 */
using LormeRel.City;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LormeRel.Gameplay
{
    public class GameplayEntity : MonoBehaviour
    {
        #region Variables     

        [Header("--- Base Class Variables ---")]
        public string entityName = "";
        public float speed = 1f;
        public int currentExp;
        public int currentLevel = 1;
        /// <summary>
        /// Experience needed to leave the current level; ResetEntity and LevelUp set it to
        /// expLevels[currentLevel], so the 5 here lasts only until the first reset.
        /// </summary>
        public int targetExp = 5;

        public List<Collider> entityColliders = new List<Collider>();
        public List<SkinnedMeshRenderer> faceRenderers = new List<SkinnedMeshRenderer>();
        public List<SkinnedMeshRenderer> entityRenderers = new List<SkinnedMeshRenderer>();
        public List<Transform> eatPoints = new List<Transform>();
        public List<CharacterSet> characterSets = new List<CharacterSet>();

        [HideInInspector] 
        public string eatenBy = "";
        /// <summary>
        /// active gates EatBuilding and the snap-back at the end of the eaten coroutines;
        /// canBeEaten stays false while invincibility lasts.
        /// </summary>
        public bool active, canBeEaten = true;
        /// <summary>
        /// Index into characterSets. Character 0 uses the hold-then-eat sequence, the delayed eat
        /// animation and skinned face renderers; every other index uses the scaling sequence.
        /// </summary>
        public int selectedCharacterNum;
        private float initSpeed;
        public List<PowerupEffect> powerupEffects = new List<PowerupEffect>();

        /// <summary>
        /// Product of all speed boosts applied since the last reset.
        /// </summary>
        private float speedModifier = 1f;
        public Animator animator;
        public Transform crownSnapPoint;
        private Quaternion initRotation;

        private ScalingCharacter scaleCharacter;
        /// <summary>
        /// Stays 1 until ResetEntity sets it to the last index of expLevels, so LevelUp does
        /// nothing before the first reset.
        /// </summary>
        protected int maxLevel = 1;
        private int expMultiplier = 1;
        public PerspectiveCamera perspectiveCam;
        /// <summary>
        /// Scale and rotation captured in Eaten; Respawn and the eaten coroutines restore them, and
        /// ResetEntity sets the scale back to the starting one.
        /// </summary>
        private Vector3 eatenScale;
        private Quaternion eatenRotation;
        /// <summary>
        /// Running eaten coroutine, or null; Eaten starts a new one only while this is null, so a
        /// second Eaten during the sequence starts nothing new.
        /// </summary>
        private Coroutine gettingEaten;
        /// <summary>
        /// Set to end the HoldAndEat wait, and cleared again by Respawn and ResetEntity.
        /// </summary>
        protected bool getEaten;
        /// <summary>
        /// Durations are kept here until StartPowerupCountdown schedules the matching reset.
        /// </summary>
        private float speedBoostDuration;
        private float invincibilityDuration;
        private GameplayEntity eatenByEntity;
        /// <summary>
        /// Fires once and is then cleared.
        /// </summary>
        public event EatTrigger eatTrigger; 

        /// <summary>
        /// One selectable model; SelectCharacter points the entity's own lists and animator at
        /// these and activates parentObject.
        /// </summary>
        [Serializable]
        public class CharacterSet
        {
            public string characterSetName = "";
            public List<SkinnedMeshRenderer> faceRenderers = new List<SkinnedMeshRenderer>();
            public List<SkinnedMeshRenderer> entityRenderers = new List<SkinnedMeshRenderer>();
            public List<Transform> eatPoints = new List<Transform>();
            public Animator animator;
            public GameObject parentObject;
        }

        public delegate void EatTrigger();

        #endregion

        #region Base Functions

        void Awake()
        {
            //set initial speed for resetting
            initSpeed = speed;
            // Overwrites the Vector3.one default, so ResetEntity returns to the scale the object
            // had in the scene.
            initScale = transform.localScale;
            initRotation = transform.rotation;

            //get scaleCharacter
            scaleCharacter = GetComponent<ScalingCharacter>();
        }

        //modify speed with powerup
        public void ModifySpeed(float modifier, float duration)
        {
            // The modifiers are multiplied together so ResetSpeed divides every boost back out.
            speedModifier *= modifier;
            speed *= modifier;
            speedBoostDuration = duration;
            PowerupEffectManager.instance.PlayEffect(GameplayManager.Powerups.SPEED, this);
        }

        //reset speed after powerup has ended
        protected void ResetSpeed()
        {
            // Example: base speed 2 with boosts of 1.5 and 2 gives speedModifier 3 and speed 6;
            // dividing by 3 returns 2.
            speed /= speedModifier;
            speedModifier = 1.0f;

            // Only the first SPEED effect in the list is reset and removed; the break stops the
            // loop right after Remove shifts the list.
            for (int i = 0; i < powerupEffects.Count; i++) {
                if (powerupEffects[i].powerupType == GameplayManager.Powerups.SPEED) {
                    powerupEffects[i].ResetEffect();
                    powerupEffects.Remove(powerupEffects[i]);
                    break;
                }
            }
        }

        //call size boost powerup
        public void SizeBoost()
        {
            // Raising exp to the target gives one level, or none at maxLevel; more levels follow
            // only if the next expLevels entry is not higher.
            currentExp = targetExp;
            LevelUp();
        }

        //call eat boost powerup
        public void EatBoost(float duration)
        {
            expMultiplier = 2;
            // Invoke calls by name, so renaming ResetEatBoost silently breaks the reset; OnDisable
            // cancels it, and ResetEntity then puts the multiplier back.
            Invoke("ResetEatBoost", duration);
        }

        //reset eat boost
        protected void ResetEatBoost()
        {
            expMultiplier = 1;
        }

        //call invincibility boost
        public void InvincibilityBoost(float duration)
        {
            // Makes EatEntity refuse this entity until ResetInvincibility runs.
            canBeEaten = false;
            invincibilityDuration = duration;
            PowerupEffectManager.instance.PlayEffect(GameplayManager.Powerups.INVINCIBLE, this);
        }

        //reset invincibility
        protected void ResetInvincibility()
        {
            canBeEaten = true;

            for (int i = 0; i < powerupEffects.Count; i++) {
                if (powerupEffects[i].powerupType == GameplayManager.Powerups.INVINCIBLE) {
                    powerupEffects[i].ResetEffect();
                    powerupEffects.Remove(powerupEffects[i]);
                    break;
                }
            }
        }

        //unlock player's movement
        public void UnlockPlayer()
        {
            active = true;
        }

        /// <summary>
        /// Schedules a reset for each speed or invincibility effect in the list, using the last
        /// duration stored by ModifySpeed or InvincibilityBoost; other powerup types are ignored,
        /// and two effects of one type schedule two resets.
        /// </summary>
        public void StartPowerupCountdown()
        {
            for (int i = 0; i < powerupEffects.Count; i++) {
                switch (powerupEffects[i].powerupType) {
                    case GameplayManager.Powerups.SPEED:
                        Invoke("ResetSpeed", speedBoostDuration);
                        break;
                    case GameplayManager.Powerups.INVINCIBLE:
                        Invoke("ResetInvincibility", invincibilityDuration);
                        break;
                }
            }
        }

        public void SelectCharacter(int characterNum)
        {
            // Every set is hidden first so only the chosen one stays visible; an index outside
            // characterSets throws.
            for (int i = 0; i < characterSets.Count; i++) {
                characterSets[i].parentObject.SetActive(false);
            }

            // These assign the set's own List objects, so later changes through either field are
            // seen by both.
            entityRenderers = characterSets[characterNum].entityRenderers;
            faceRenderers = characterSets[characterNum].faceRenderers;
            animator = characterSets[characterNum].animator;
            eatPoints = characterSets[characterNum].eatPoints;
            characterSets[characterNum].parentObject.SetActive(true);
            
            selectedCharacterNum = characterNum;
        }

        public void SetSkin(Material skinMat)
        {
            for (int i = 0; i < entityRenderers.Count; i++) {
                entityRenderers[i].material = skinMat;
            }

            // Face renderers take the skin only for character 0.
            if (selectedCharacterNum == 0) {
                for (int j = 0; j < faceRenderers.Count; j++) {
                    faceRenderers[j].material = skinMat;
                }
            }
        }

        private void TriggerEat()
        {
            animator.SetTrigger("Eat");
            StartCoroutine(WaitForAnimation());
        }

        IEnumerator WaitForAnimation()
        {
            // -1 marks the clip length as not yet found; it is looked up once and cached, and it
            // stays -1 if the controller has no clip named Eat.
            if(eatAnimTime == -1) {
                RuntimeAnimatorController controller = animator.runtimeAnimatorController;
                for (int i = 0; i < controller.animationClips.Length; i++) {
                    if (controller.animationClips[i].name == "Eat") {
                        eatAnimTime = controller.animationClips[i].length;
                    }
                }
            }
            yield return new WaitForSeconds(eatAnimTime);
            // On an eater, this releases victims waiting in HoldAndEat through their TriggerEaten
            // subscriptions.
            if (eatTrigger != null) { eatTrigger(); }
            eatTrigger = null;
        }

        /// <summary>
        /// Moves the victim along the eater's eat points while shrinking it. With 3 points,
        /// timeStep is 0.5/3 ≈ 0.17 s and scaleStep is a third of the start scale. targetScale is
        /// scaleStep × 1, so two segments run, toward points 1 and 2, each lerping toward a third
        /// of the start scale, about 0.33 s in all.
        /// </summary>
        IEnumerator ScaleTowards(List<Transform> eatPoints)
        {
            float startTime = Time.time;
            float percent = 0f;

            Vector3 startingScale = transform.localScale;
            Vector3 startingPos = transform.position;

            float timeStep = 0.5f / eatPoints.Count;
            Vector3 scaleStep = transform.localScale / eatPoints.Count;

            for(int i = 0; i < eatPoints.Count-1; i++) {
                startTime = Time.time;
                percent = 0f;
                startingScale = transform.localScale;
                startingPos = transform.position;
                Vector3 targetScale = scaleStep * (eatPoints.Count - 2);
                transform.LookAt(eatPoints[i], transform.forward);

                // percent can pass 1 on the last frame; Lerp and Slerp clamp it, so each segment
                // ends exactly on its target.
                while (percent < 1f) {
                    percent = (Time.time - startTime) / timeStep;
                    transform.position = Vector3.Slerp(startingPos, eatPoints[i + 1].position, percent);
                    transform.localScale = Vector3.Lerp(startingScale, targetScale, percent);
                    yield return null;
                }
            }
            
            gettingEaten = null;
            // Sets getEaten directly, since no eater subscription ends this path.
            GetEaten();
            // Only while still active does the entity snap back to its pre-eat scale and rotation
            // on the ground plane (y = 0).
            if (active) {
                transform.localScale = eatenScale;
                transform.rotation = eatenRotation;
                transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
            }

            if (eatTrigger != null) { eatTrigger(); }
            eatTrigger = null;
        }

        private void TriggerEaten()
        {
            getEaten = true;
        }
        
        /// <summary>
        /// Keeps the victim on one eat point each frame until TriggerEaten sets getEaten;
        /// TriggerEaten is called from the eater's eatTrigger after its Eat animation.
        /// </summary>
        IEnumerator HoldAndEat(Transform snapPoint)
        {
            //snap to player
            while (!getEaten) {
                transform.rotation = snapPoint.rotation;
                transform.position = snapPoint.position;
                yield return new WaitForEndOfFrame();
            }
            gettingEaten = null;
            if (active) {
                transform.localScale = eatenScale;
                transform.rotation = eatenRotation;
                transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
            }

            if (eatTrigger != null) { eatTrigger(); }
            eatTrigger = null;
        }

        /// <summary>
        /// Cancels every pending Invoke on this component, including powerup resets, the eat boost
        /// reset and the delayed sound.
        /// </summary>
        private void OnDisable()
        {
            CancelInvoke();
        }

        /// <summary>
        /// Runs from the victim's eatTrigger. The sound follows 0.1 s later, and a marker is placed
        /// at the eater's transform with the scale captured when eaten, except when the victim is
        /// the player.
        /// </summary>
        private void SpawnDeathMarker()
        {
            Invoke("PlayFartSound", 0.1f);
            if (GameplayManager.instance.player != this) {
                DeathMarkerManager.instance.SpawnDeathMarker(eatenByEntity.transform, eatenScale);
            }
        }

        private void PlayFartSound()
        {
            // Plays only when the player is the victim or the eater; Range(0,10) on ints returns 0
            // to 9, so each clip has a 5 in 10 chance.
            if(GameplayManager.instance.player == this || eatenByEntity == GameplayManager.instance.player) {
                if(UnityEngine.Random.Range(0,10) < 5) {
                    AudioManager.instance.PlaySFX("Fart1");
                } else {
                    AudioManager.instance.PlaySFX("Fart2");
                }
            }
        }

        //base motion trigger
        protected virtual void StartingMotion(float duration)
        {
            // The entity stays locked for duration, after which ResetAnimations and UnlockPlayer
            // run by Invoke.
            active = false;
            animator.SetBool("Hello", true);
            Invoke("ResetAnimations", duration);
            Invoke("UnlockPlayer", duration);
        }

        //base eat entity
        protected virtual void EatEntity(GameplayEntity ent)
        {
            // Only strictly lower levels can be eaten, so equal-level entities never eat each
            // other; the eater's active flag is not checked here.
            if (ent.currentLevel >= currentLevel) {
                return;
            }

            if (!ent.canBeEaten) {
                return;
            }

            // The victim's sequence starts before the eater's Eat animation, so the victim has
            // subscribed TriggerEaten before WaitForAnimation fires the eater's eatTrigger.
            ent.Eaten(this);

            TriggerEat();
        }

        //base eat building
        protected virtual void EatBuilding(BuildingEntity building)
        {
            // Unlike entities, buildings up to and including the current level can be eaten.
            if (building.buildingLvl > currentLevel) {
                return;
            }

            if (!active) {
                return;
            }

            //call building consumed
            building.Eaten(this);

            // Bounty is doubled while EatBoost is active; a bounty of 3 then gives 6 exp.
            currentExp += (building.buildingBounty * expMultiplier);

            //check levelup
            if (currentExp >= targetExp) {
                LevelUp();
            }

            // Character 0 queues TriggerEat 2.5 s later, and only if none is pending, so a quick
            // run of buildings plays one eat animation; other characters animate at once.
            if (selectedCharacterNum == 0) {
                if (!IsInvoking("TriggerEat")) {
                    Invoke("TriggerEat", 2.5f);
                }
            } else {
                animator.SetTrigger("Eat");
            }
        }

        //base levelup
        protected virtual void LevelUp()
        {
            // After ResetEntity, maxLevel is the last index of expLevels, which keeps the index
            // below in range.
            if (currentLevel >= maxLevel) {
                return;
            }

            //increase level
            currentLevel++;

            //call scale
            if (scaleCharacter != null) {
                scaleCharacter.GrowSize();
            }

            if (perspectiveCam != null) {
                // The camera zooms out by fixed amounts each level; ResetEntity undoes this with
                // ResetZoom.
                perspectiveCam.ZoomOut(4f);
                perspectiveCam.GetComponent<SmoothFollow>().ZoomOut(1f);
            }

            //increase exp stuff
            targetExp = GameplayManager.instance.expLevels[currentLevel];

            //check next levelup
            if (currentExp >= targetExp) {
                // Recursing uses up leftover exp. With expLevels [0, 5, 12, 20], level 1 and 13
                // exp, the entity reaches level 2 (target 12), then level 3 (target 20), and
                // stops.
                LevelUp();
            }
        }

        //base respawn function
        protected virtual void Respawn()
        {
            // Comes back at the scale and rotation captured when eaten, on y = 0, with colliders
            // enabled; level and exp are kept.
            ResetAnimations();
            transform.localScale = eatenScale;
            transform.rotation = eatenRotation;
            transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
            for(int i = 0; i < entityColliders.Count; i++) {
                entityColliders[i].enabled = true;
            }
            active = true;
            getEaten = false;
            eatenBy = "";
        }

        //base reset function
        public virtual void ResetEntity()
        {
            ResetAnimations();
            // Each effect is reset before Clear so it runs its off event and is detached from the
            // entity.
            for(int i = 0; i < powerupEffects.Count; i++) {
                powerupEffects[i].ResetEffect();
            }
            powerupEffects.Clear();

            active = false;
            getEaten = false;
            canBeEaten = true;
            speed = initSpeed;
            speedModifier = 1f;
            expMultiplier = 1;

            // Level 1 starts with target expLevels[1], and maxLevel uses the list's last index, so
            // expLevels needs at least two entries.
            currentLevel = 1;
            currentExp = 0;
            targetExp = GameplayManager.instance.expLevels[currentLevel];
            maxLevel = GameplayManager.instance.expLevels.Count - 1;

            transform.localScale = initScale;
            // eatenScale is reset too, so a Respawn before any eat restores the starting scale.
            eatenScale = initScale;
            transform.rotation = initRotation;
            eatenBy = "";

            if (perspectiveCam != null) {
                perspectiveCam.ResetZoom();
                perspectiveCam.GetComponent<SmoothFollow>().ResetZoom();
            }

            for(int i = 0; i < entityColliders.Count; i++) {
                entityColliders[i].enabled = true;
            }

            // A pending death marker spawn fires here, once.
            if(eatTrigger != null) { eatTrigger(); }
            eatTrigger = null;
        }

        //base eaten function
        protected virtual void Eaten(GameplayEntity gameplayEntity)
        {
            ResetAnimations();
            eatenBy = gameplayEntity.entityName;
            eatenByEntity = gameplayEntity;
            // Fires when the eaten coroutine finishes.
            eatTrigger += SpawnDeathMarker;

            foreach(Collider collider in entityColliders) {
                collider.enabled = false;
            }

            // Captured before any movement so the coroutines and Respawn can restore the victim's
            // size.
            eatenScale = transform.localScale;
            eatenRotation = transform.localRotation;

            // Character 0 eaters hold the victim at a random eat point until their Eat animation
            // ends; other eaters run ScaleTowards through all their eat points.
            if (gameplayEntity.selectedCharacterNum == 0) {
                if (gettingEaten == null) { gettingEaten = StartCoroutine(HoldAndEat(gameplayEntity.eatPoints[UnityEngine.Random.Range(0, gameplayEntity.eatPoints.Count)])); }

                gameplayEntity.eatTrigger += TriggerEaten;
            }
            else {
                if (gettingEaten == null) { gettingEaten = StartCoroutine(ScaleTowards(gameplayEntity.eatPoints)); }
            }
            
            // Active powerups end at once when the entity is eaten.
            for (int i = 0; i < powerupEffects.Count; i++) {
                powerupEffects[i].ResetEffect();
            }

            powerupEffects.Clear();
        }

        //base animation reset
        protected virtual void ResetAnimations()
        {
            animator.SetBool("Hello", false);
            animator.SetBool("Dead", false);
            animator.SetFloat("Motion", 0f);
        }

        //base get eaten amination trigger
        protected virtual void GetEaten()
        {
            getEaten = true;
        }

        //base stop entity
        public virtual void StopEntity()
        {
            CancelInvoke();
        }

        private float eatAnimTime = -1;
        private Vector3 initScale = Vector3.one;

        #endregion
    }
}
