/*
 * Pools death markers. SpawnDeathMarker reuses the first marker whose inUse is false; only when
 * none is free does it instantiate the prefab and add the new marker to the list.
 * ResetDeathMarkers calls ResetMarker on every pooled marker, and Awake stores this component in
 * the static instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LormeRel.Gameplay
{
    public class DeathMarkerManager : MonoBehaviour
    {
        public static DeathMarkerManager instance;
        public List<DeathMarker> deathMarkers = new List<DeathMarker>();
        public GameObject deathMarkerPrefab;

        private void Awake()
        {
            instance = this;
        }

        public void SpawnDeathMarker(Transform spawnLocation, Vector3 markerScale)
        {
            for(int i = 0; i < deathMarkers.Count; i++) {
                if(!deathMarkers[i].inUse) {
                    deathMarkers[i].SpawnMarker(spawnLocation, markerScale);
                    return;
                }
            }

            DeathMarker deathMarker = Instantiate(deathMarkerPrefab).GetComponent<DeathMarker>();
            deathMarker.SpawnMarker(spawnLocation, markerScale);
            deathMarkers.Add(deathMarker);
        }

        public void ResetDeathMarkers()
        {
            for(int i = 0; i < deathMarkers.Count; i++) {
                deathMarkers[i].ResetMarker();
            }
        }
    }
}
