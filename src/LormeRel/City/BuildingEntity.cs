/*
 * Makes a city object edible. When a GameplayEntity eats it, the object turns off its colliders,
 * fires onEaten once and is carried to the eater by a coroutine before its renderers are hidden.
 * Eaters whose selectedCharacterNum is 0 hold it at an eat point until their eatTrigger event
 * calls TriggerEat; other eaters drag and shrink it along their eatPoints. Outside Solo mode,
 * Respawn restores the transform captured in Start after respawnTime seconds. The gettingEaten
 * handle keeps to one eat coroutine, and ForceEat cuts it short once the eater's eatenBy string is
 * set.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using LormeRel.Gameplay;

namespace LormeRel.City
{
    public class BuildingEntity : MonoBehaviour
    {
        public int buildingLvl = 1;
        public int buildingBounty = 1;

        /// <summary>
        /// Seconds between being eaten and Respawn; the timer is only scheduled outside Solo mode.
        /// </summary>
        float respawnTime = 55;
        public bool eaten = false;
        public bool targeted = false;

        public List<MeshRenderer> meshRenderers = new List<MeshRenderer>();
        public List<Collider> colliders = new List<Collider>();
        public List<SkinnedMeshRenderer> skinnedMeshRenderers = new List<SkinnedMeshRenderer>();

        Vector3 initScale;
        Vector3 initPosition;
        Quaternion initRotation;

        /// <summary>
        /// Handle of the running eat coroutine, or null when none runs; Eaten starts a new
        /// coroutine only while it is null.
        /// </summary>
        Coroutine gettingEaten = null;
        /// <summary>
        /// Set by TriggerEat to end the HoldAndEat wait.
        /// </summary>
        bool getEaten;

        GameplayEntity eatenBy = null;

        //Eaten Delegate
        public delegate void OnEaten();
        public event OnEaten onEaten;

        void Start()
        {
            // Captured as local values, so Respawn restores the object relative to its parent.
            initScale = transform.localScale;
            initPosition = transform.localPosition;
            initRotation = transform.localRotation;
        }

        public virtual void Eaten(GameplayEntity gameplayEntity)
        {
            eaten = true;

            eatenBy = gameplayEntity;
            if (gameplayEntity.selectedCharacterNum == 0)
            {
                if (gettingEaten == null)
                {
                    gettingEaten = StartCoroutine(HoldAndEat(gameplayEntity.eatPoints[Random.Range(0, gameplayEntity.eatPoints.Count)]));
                }

                // The eater clears its trigger once it fires; ForceEat drops this subscription
                // when the hold is cut short.
                gameplayEntity.eatTrigger += TriggerEat;
            }
            else
            {
                if (gettingEaten == null)
                {
                    gettingEaten = StartCoroutine(ScaleTowards(gameplayEntity.eatPoints));
                }
            }
            // Colliders are disabled at once, so the object can't be hit again while it is carried
            // off.
            for (int i = 0; i < colliders.Count; i++)
            {
                colliders[i].enabled = false;
            }


            if (GameplayManager.instance.gameMode != GameMode.Solo)
            {
                Invoke("Respawn", respawnTime);
            }
            //Call onEatne Delegate
            if (onEaten != null)
            {
                // Subscribers run once. Clearing the event afterward means a respawned object
                // notifies no one unless they subscribe again.
                onEaten();
                onEaten = null;
            }
        }

        protected virtual void Respawn()
        {
            // Returns early once the app has left the GamePlay state, so the object stays hidden.
            if (StateManager.instance.currentState != AppState.GamePlay)
            {
                return;
            }
            eaten = false;
            targeted = false;
            transform.localScale = initScale;
            transform.localPosition = initPosition;
            transform.localRotation = initRotation;

            ToggleRenderers(true);
            for (int i = 0; i < colliders.Count; i++)
            {
                colliders[i].enabled = true;
            }
        }

        IEnumerator ScaleTowards(List<Transform> eatPoints)
        {
            float startTime = Time.time;
            float percent = 0;
            Vector3 startingScale = transform.localScale;
            Vector3 startingPos = transform.position;

            // Each leg toward the next eat point lasts 0.5 / count seconds. With 4 points, each
            // leg takes 0.125 s and three legs run. Every leg lerps the scale toward scaleStep *
            // 2, half the scale at the start. With a single eat point no leg runs, and the object
            // is hidden at once.
            float timeStep = (0.5f) / eatPoints.Count;
            Vector3 scaleStep = transform.localScale / eatPoints.Count;
            //last Item
            for (int i = 0; i < eatPoints.Count - 1; i++)
            {
                startTime = Time.time;
                percent = 0;
                startingScale = transform.localScale;
                startingPos = transform.position;
                Vector3 targetScale = scaleStep * (eatPoints.Count - 2);
                transform.LookAt(eatPoints[i], transform.forward);
                while (percent < 1)
                {
                    if (eatenBy.eatenBy != "")
                    {
                        ForceEat();
                    }
                    // percent can pass 1 on a leg's last frame, and both Lerp and Slerp clamp it.
                    percent = (Time.time - startTime) / timeStep;

                    transform.position = Vector3.Slerp(startingPos, eatPoints[i + 1].position, percent);
                    transform.localScale = Vector3.Lerp(startingScale, targetScale, percent);

                    yield return null;
                }

            }
            ToggleRenderers(false);
            gettingEaten = null;
        }

        void TriggerEat()
        {
            getEaten = true;
        }

        IEnumerator HoldAndEat(Transform snapPoint)
        {
            while (getEaten == false)
            {
                if (eatenBy.eatenBy != "")
                {
                    ForceEat();
                }
                // Snapped again every frame, so the object follows the moving eat point.
                transform.rotation = snapPoint.rotation;
                transform.position = snapPoint.position;
                yield return new WaitForEndOfFrame();
            }
            ToggleRenderers(false);
            getEaten = false;
            gettingEaten = null;
        }

        /// <summary>
        /// Hides the object and stops whichever eat coroutine is running. getEaten is reset and the
        /// eater's trigger let go, so the next hold starts out waiting.
        /// </summary>
        void ForceEat()
        {
            ToggleRenderers(false);
            eatenBy.eatTrigger -= TriggerEat;
            if (gettingEaten != null)
            {
                StopCoroutine(gettingEaten);
            }
            getEaten = false;
            gettingEaten = null;
        }

        /// <summary>
        /// Switches only renderers; callers handle colliders separately.
        /// </summary>
        void ToggleRenderers(bool state)
        {
            for (int i = 0; i < meshRenderers.Count; i++)
            {
                meshRenderers[i].enabled = state;
            }
            for (int i = 0; i < skinnedMeshRenderers.Count; i++)
            {
                skinnedMeshRenderers[i].enabled = state;
            }
        }
    }
}
