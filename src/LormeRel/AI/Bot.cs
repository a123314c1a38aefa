using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LormeRel.City;
using LormeRel.Gameplay;

namespace LormeRel.AI
{
    /// <summary>
    /// Computer-controlled creature. Walks toward the nearest eatable building of its level and,
    /// by its difficulty, chases smaller entities; trigger contacts feed the inherited eating
    /// rules as Player's do.
    /// </summary>
    public class Bot : GameplayEntity
    {
        [Header("--- Bot Variables ---")]
        public CapsuleCollider botCollider;
        public float rotSpeed = 4.0f;
        public float currentBlend = 0f;

        /// <summary>
        /// 0 to 1, from GameplayManager.GetDifficultyLevel: the chance of chasing prey at each
        /// decision.
        /// </summary>
        public float difficulty;
        public float chaseRadius = 8f;
        public float decisionTime = 2f;
        public float respawnDelay = 5f;

        BuildingEntity targetBuilding;
        GameplayEntity targetEntity;
        float nextDecisionTime;

        void FixedUpdate()
        {
            if (!active || StateManager.instance.currentState != AppState.GamePlay)
            {
                return;
            }

            ChooseTarget();
            MoveBot();
        }

        void ChooseTarget()
        {
            // Prey that has been eaten, become invincible or caught up in level is dropped at once.
            if (targetEntity != null && (targetEntity.eatenBy != "" || !targetEntity.canBeEaten || targetEntity.currentLevel >= currentLevel))
            {
                targetEntity = null;
            }

            if (Time.time >= nextDecisionTime)
            {
                nextDecisionTime = Time.time + decisionTime;
                targetEntity = Random.Range(0f, 1f) < difficulty ? FindPrey() : null;
            }

            // A building that is gone, or reached without being eaten, is swapped for the next
            // nearest one.
            if (targetBuilding == null || targetBuilding.eaten || FlatDistance(targetBuilding.transform.position) < botCollider.radius)
            {
                BuildingEntity newTarget = BlockManager.instance.FindEatableBuilding(transform.position, currentLevel);
                // The search covers only the nearest block; once that is eaten bare, the nearest
                // block with something left is searched instead.
                foreach (Block block in BlockManager.instance.cityBlocks.OrderBy(b => FlatDistance(b.transform.position)))
                {
                    if (newTarget != null)
                    {
                        break;
                    }
                    newTarget = block.FindEatableBuilding(transform.position, currentLevel);
                }
                ReleaseTarget();
                targetBuilding = newTarget;
                if (targetBuilding != null)
                {
                    targetBuilding.targeted = true;
                }
            }
        }

        /// <summary>
        /// The nearest entity in play within chaseRadius that this bot could eat, or null.
        /// </summary>
        GameplayEntity FindPrey()
        {
            GameplayEntity prey = null;
            float closestDistance = chaseRadius;
            List<GameplayManager.EntityData> entities = GameplayManager.instance.entitiesInPlay;

            for (int i = 0; i < entities.Count; i++)
            {
                GameplayEntity ent = entities[i].entity;
                if (ent.currentLevel >= currentLevel || !ent.canBeEaten || ent.eatenBy != "")
                {
                    continue;
                }

                float dist = FlatDistance(ent.transform.position);
                if (dist < closestDistance)
                {
                    prey = ent;
                    closestDistance = dist;
                }
            }

            return prey;
        }

        void MoveBot()
        {
            Vector3 movementDirection = Vector3.zero;
            if (targetEntity != null)
            {
                movementDirection = FlatDirection(targetEntity.transform.position);
            }
            else if (targetBuilding != null)
            {
                movementDirection = FlatDirection(targetBuilding.transform.position);
            }

            if (movementDirection != Vector3.zero)
            {
                // Turns and moves like Player.MoveCharacter, at the inherited speed.
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(movementDirection), rotSpeed * Time.deltaTime);
                transform.Translate(movementDirection * speed * Time.deltaTime, Space.World);
                transform.position = new Vector3(transform.position.x, 0, transform.position.z);
                ClampPosition();

                currentBlend = Mathf.Min(1f, currentBlend + Time.deltaTime);
            }
            else
            {
                currentBlend = 0f;
            }

            animator.SetFloat("Motion", currentBlend);
        }

        void ClampPosition()
        {
            // The collider radius is inset from each edge so the whole capsule stays in the city.
            BlockManager city = BlockManager.instance;
            transform.position = new Vector3(Mathf.Clamp(transform.position.x, city.minXBounds + botCollider.radius, city.maxXbounds - botCollider.radius), transform.position.y, Mathf.Clamp(transform.position.z, city.minZbounds + botCollider.radius, city.maxZBounds - botCollider.radius));
        }

        float FlatDistance(Vector3 point)
        {
            return Vector3.Distance(new Vector3(point.x, 0, point.z), new Vector3(transform.position.x, 0, transform.position.z));
        }

        /// <summary>
        /// Unit direction on the ground plane from the bot to a point.
        /// </summary>
        Vector3 FlatDirection(Vector3 point)
        {
            return (new Vector3(point.x, 0, point.z) - new Vector3(transform.position.x, 0, transform.position.z)).normalized;
        }

        /// <summary>
        /// Clears the targeted mark so other bots can pick the building again.
        /// </summary>
        void ReleaseTarget()
        {
            if (targetBuilding != null)
            {
                targetBuilding.targeted = false;
            }
            targetBuilding = null;
        }

        /// <summary>
        /// Puts the bot at a location, visible and reset to level 1, as Player.MovePlayer does.
        /// </summary>
        public void PlaceBot(Vector3 location)
        {
            transform.position = location;
            Respawn();
            ResetEntity();
        }

        void ReturnToCity()
        {
            List<Transform> spawnPoints = BlockManager.instance.spawnPoints;
            transform.position = spawnPoints[Random.Range(0, spawnPoints.Count)].position;
            Respawn();
            GameplayManager.instance.AssignPointers(this);
        }

        #region Overwrite Methods

        protected override void EatEntity(GameplayEntity ent)
        {
            if (!active)
            {
                return;
            }

            base.EatEntity(ent);
        }

        protected override void Eaten(GameplayEntity gameplayEntity)
        {
            base.Eaten(gameplayEntity);

            active = false;
            targetEntity = null;
            ReleaseTarget();
            // Removed first so a bot eaten twice before the trigger fires still runs OnSwallowed
            // once.
            eatTrigger -= OnSwallowed;
            eatTrigger += OnSwallowed;
        }

        void OnSwallowed()
        {
            for (int i = 0; i < faceRenderers.Count; i++)
            {
                faceRenderers[i].enabled = false;
            }

            for (int i = 0; i < entityRenderers.Count; i++)
            {
                entityRenderers[i].enabled = false;
            }

            // Classic brings the bot back after respawnDelay; in Battle it is out of the round.
            if (GameplayManager.instance.gameMode == GameMode.Classic)
            {
                Invoke("ReturnToCity", respawnDelay);
            }
            else if (GameplayManager.instance.gameMode == GameMode.Battle)
            {
                // Hidden before the count, which can end the round and move to GameOver, so the
                // GameOver listeners already see it gone.
                gameObject.SetActive(false);
                GameplayManager.instance.CheckRemainingBots();
            }
        }

        protected override void Respawn()
        {
            base.Respawn();

            for (int i = 0; i < faceRenderers.Count; i++)
            {
                faceRenderers[i].enabled = true;
            }

            for (int i = 0; i < entityRenderers.Count; i++)
            {
                entityRenderers[i].enabled = true;
            }
        }

        public override void ResetEntity()
        {
            // ResetEntity raises eatTrigger, so a pending OnSwallowed from the last round is
            // dropped first.
            eatTrigger -= OnSwallowed;
            base.ResetEntity();

            targetEntity = null;
            ReleaseTarget();
            currentBlend = 0f;
            nextDecisionTime = 0f;
        }

        #endregion

        void OnTriggerEnter(Collider other)
        {
            // A BuildingEntity takes priority, as in Player.
            BuildingEntity entity = other.GetComponent<BuildingEntity>();
            if (entity)
            {
                EatBuilding(entity);
                return;
            }

            GameplayEntity ent = other.GetComponent<GameplayEntity>();
            if (ent)
            {
                EatEntity(ent);
            }
        }

        /// <summary>
        /// Repeats the checks while overlapping, as Player does, so something that becomes edible
        /// mid-contact is eaten.
        /// </summary>
        void OnTriggerStay(Collider other)
        {
            OnTriggerEnter(other);
        }
    }
}
