/*
 * A vehicle is an edible building that drives in a loop over a block's path nodes and may carry a
 * power-up. InitVehicle and SpawnWithPowerUp set the path, place the vehicle on a random node and
 * start FollowPath, which runs until Eaten stops it. When the player eats a power-up vehicle, a
 * random power-up is flagged and the UI is told.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using LormeRel.Gameplay;

namespace LormeRel.City
{
    public class VehicleEntity : BuildingEntity
    {

        public List<Transform> pathNodes = new List<Transform>();
        Transform targetNode;

        public float speed = 1;

        Coroutine driving = null;
        /// <summary>
        /// Index into pathNodes of the node being driven toward.
        /// </summary>
        int currentNode;

        public void InitVehicle(List<Transform> pathingNodes)
        {
            pathNodes = pathingNodes;
            // Starts on a random node and heads for the next one; with 4 nodes, starting at index
            // 3 wraps the target to 0.
            currentNode = Random.Range(0, pathNodes.Count);
            transform.position = pathNodes[currentNode].position;
            currentNode += 1;
            if (currentNode >= pathNodes.Count)
            {
                currentNode = 0;
            }
            targetNode = pathNodes[currentNode];

            if (driving == null)
            {
                driving = StartCoroutine(FollowPath());
            }
            hasPowerUp = false;
        }

        /// <summary>
        /// Places the vehicle the same way as InitVehicle, but keeps the existing pathNodes and
        /// leaves hasPowerUp unchanged.
        /// </summary>
        public void SpawnVehicle()
        {
            currentNode = Random.Range(0, pathNodes.Count);
            transform.position = pathNodes[currentNode].position;
            currentNode += 1;
            if (currentNode >= pathNodes.Count)
            {
                currentNode = 0;
            }
            targetNode = pathNodes[currentNode];

            if (driving == null)
            {
                driving = StartCoroutine(FollowPath());
            }
        }

        /// <summary>
        /// Moves toward targetNode at speed units per second and turns toward the heading set when
        /// that node was chosen. Within 0.05 units, the next node becomes the target, wrapping to
        /// 0, and a new heading is taken from the current position. It loops until stopped.
        /// </summary>
        IEnumerator FollowPath()
        {
            Vector3 direction = targetNode.position - transform.position;
            Quaternion lookRot = Quaternion.LookRotation(direction, Vector3.up);
            while (true)
            {
                transform.position = Vector3.MoveTowards(transform.position, targetNode.position, speed * Time.deltaTime);
                transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, speed * 2 * Time.deltaTime);
                if (Vector3.Distance(transform.position, targetNode.position) <= 0.05f)
                {
                    currentNode += 1;
                    if (currentNode >= pathNodes.Count)
                    {
                        currentNode = 0;
                    }
                    targetNode = pathNodes[currentNode];
                    direction = targetNode.position - transform.position;
                    lookRot = Quaternion.LookRotation(direction, Vector3.up);
                }
                yield return null;
            }
        }

        public void SpawnWithPowerUp(List<Transform> pathingNodes)
        {
            pathNodes = pathingNodes;
            currentNode = Random.Range(0, pathNodes.Count);
            transform.position = pathNodes[currentNode].position;
            currentNode += 1;
            if (currentNode >= pathNodes.Count)
            {
                currentNode = 0;
            }
            targetNode = pathNodes[currentNode];

            if (driving == null)
            {
                driving = StartCoroutine(FollowPath());
            }
            hasPowerUp = true;

            GameplayManager.instance.AssignPointers(this);

            if (particleEffect != null)
            {
                particleEffect.Play();
            }
        }

        public override void Eaten(GameplayEntity gameplayEntity)
        {
            // The base call disables colliders and starts the eat coroutine first; driving is then
            // stopped so the path no longer moves the vehicle.
            base.Eaten(gameplayEntity);
            if (driving != null)
            {
                StopCoroutine(driving);
            }

            // Only the player's bite grants the power-up; any other eater just consumes the
            // vehicle.
            if (hasPowerUp == true && gameplayEntity == GameplayManager.instance.player)
            {
                Debug.Log("Player Ate Power Up");
                GameplayManager.instance.awardRandomPowerup = true;
                UIReference.instance.GotPowerupChest();
            }
            if (particleEffect != null)
            {
                particleEffect.Stop();
            }
        }

        /// <summary>
        /// The empty override means the base restore of flags, transform, renderers and colliders
        /// never runs for vehicles.
        /// </summary>
        protected override void Respawn()
        {

        }

        public bool hasPowerUp = false;
        public ParticleSystem particleEffect;
    }
}
