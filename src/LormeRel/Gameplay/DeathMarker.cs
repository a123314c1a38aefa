/*
 * Runs a pooled ground marker. SpawnMarker shows it flat on the ground at a transform's spot and
 * heading, then starts a timer. Decay waits decayTime seconds, then shrinks the marker to zero
 * over 2.5 seconds, then calls ResetMarker. ResetMarker hides the renderers, restores the original
 * scale and frees the marker for reuse. The inUse flag is the only sign to outside code that the
 * marker is taken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LormeRel.Gameplay
{
    public class DeathMarker : MonoBehaviour
    {

        public List<SkinnedMeshRenderer> renderers = new List<SkinnedMeshRenderer>();

        public bool inUse = false;
        public float decayTime = 10f;
        Vector3 initScale;
        Coroutine decay;

        // Start is called before the first frame update
        void Start()
        {
            initScale = transform.localScale;
        }

        /// <summary>
        /// Stops any running decay, so a marker reset early is never shrunk or reset again later.
        /// </summary>
        public void ResetMarker()
        {
            for (int i = 0; i < renderers.Count; i++)
            {
                renderers[i].enabled = false;
            }

            transform.localScale = initScale;
            inUse = false;

            if (decay != null)
                StopCoroutine(decay);

            decay = null;
        }

        public void SpawnMarker(Transform spawnLocation, Vector3 markerScale)
        {
            // Y is forced to 0 and only yaw is kept, so the marker lies flat at ground level
            // whatever the spawn transform's height or tilt.
            transform.position = new Vector3(spawnLocation.position.x, 0, spawnLocation.position.z);
            transform.eulerAngles = new Vector3(0, spawnLocation.eulerAngles.y, 0);

            for (int i = 0; i < renderers.Count; i++)
            {
                renderers[i].enabled = true;
            }

            transform.localScale = markerScale;

            inUse = true;

            // Respawning an active marker restarts its timer instead of running two decays at
            // once.
            if (decay != null)
                StopCoroutine(decay);

            decay = StartCoroutine(Decay(decayTime));
        }

        IEnumerator Decay(float delay)
        {
            yield return new WaitForSeconds(delay);

            float startTime = Time.time;
            float percent = 0;

            Vector3 startingScale = transform.localScale;

            while(percent < 1)
            {
                // With 2.5 s as the shrink time, a point 1.25 s in gives percent 0.5 and half the
                // starting scale. Lerp clamps overshoot past 1 to zero scale.
                percent = (Time.time - startTime) / 2.5f;
                transform.localScale = Vector3.Lerp(startingScale, Vector3.zero, percent);
                yield return new WaitForEndOfFrame();
            }

            ResetMarker();
        }
    }
}
