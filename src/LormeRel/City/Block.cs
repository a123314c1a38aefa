/*
 * Groups the BuildingEntity components under a city block by level and answers queries about them:
 * the total bounty, and which building should be eaten or targeted next. PopulateBlock must run
 * before the other queries, because TotalBlockBounty and both FindEatableBuilding overloads read
 * only the eight level lists it fills. Each building's eaten and targeted flags, set elsewhere,
 * decide which entries the finders may return. The four corner methods derive the block's
 * footprint on the X/Z plane from its transform position and the size of the outerBounds collider.
 */
using System.Collections.Generic;
using UnityEngine;
using LormeRel.Gameplay;

namespace LormeRel.City
{
    public class Block : MonoBehaviour
    {
        [Tooltip("Just a random bool to toggle to make sure editor scripts gets added to the prefab")]
        public bool prefabToggle;

        /// <summary>
        /// Only the size of its bounds is read, by the corner methods. The block's own transform
        /// position, not the collider's bounds center, is taken as the middle of the footprint.
        /// </summary>
        public Collider outerBounds;

        public VehicleEntity blockVehicle;

        /// <summary>
        /// List n holds buildings whose buildingLvl is n. These are Unity-serialized public fields,
        /// so their contents can be set in the inspector or filled by PopulateBlock.
        /// </summary>
        [Header("--- All the buildings pooled into a level groups ---")]
        public List<BuildingEntity> buildingsLvl1 = new List<BuildingEntity>();
        public List<BuildingEntity> buildingsLvl2 = new List<BuildingEntity>();
        public List<BuildingEntity> buildingsLvl3 = new List<BuildingEntity>();
        public List<BuildingEntity> buildingsLvl4 = new List<BuildingEntity>();
        public List<BuildingEntity> buildingsLvl5 = new List<BuildingEntity>();
        public List<BuildingEntity> buildingsLvl6 = new List<BuildingEntity>();
        public List<BuildingEntity> buildingsLvl7 = new List<BuildingEntity>();
        public List<BuildingEntity> buildingsLvl8 = new List<BuildingEntity>();

        public List<Transform> carPathNodes = new List<Transform>();

        public void PopulateBlock()
        {
            // Clearing first means a repeated call rebuilds the lists instead of appending
            // duplicates.
            buildingsLvl1.Clear(); buildingsLvl2.Clear(); buildingsLvl3.Clear(); buildingsLvl4.Clear();
            buildingsLvl5.Clear(); buildingsLvl6.Clear(); buildingsLvl7.Clear(); buildingsLvl8.Clear();
            // Without arguments, GetComponentsInChildren returns components on this GameObject and
            // its active descendants, so buildings on inactive children are not collected.
            BuildingEntity[] buildingEntities = GetComponentsInChildren<BuildingEntity>();

            for (int i = 0; i < buildingEntities.Length; i++)
            {
                SortBuildingEntity(buildingEntities[i]);
            }
        }

        /// <summary>
        /// Routes one building into the list that matches its buildingLvl; a building with level 3,
        /// for example, lands only in buildingsLvl3.
        /// </summary>
        private void SortBuildingEntity(BuildingEntity entity)
        {
            // Out-of-range levels are left out of every list.
            switch (entity.buildingLvl)
            {
                case 1:
                    buildingsLvl1.Add(entity);
                    break;
                case 2:
                    buildingsLvl2.Add(entity);
                    break;
                case 3:
                    buildingsLvl3.Add(entity);
                    break;
                case 4:
                    buildingsLvl4.Add(entity);
                    break;
                case 5:
                    buildingsLvl5.Add(entity);
                    break;
                case 6:
                    buildingsLvl6.Add(entity);
                    break;
                case 7:
                    buildingsLvl7.Add(entity);
                    break;
                case 8:
                    buildingsLvl8.Add(entity);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Corners lie in the X/Z plane at the block's Y, with "top" meaning +Z and "left" meaning
        /// −X. With position (10, 0, 20) and bounds size (8, 4, 6), this returns (6, 0, 23). The
        /// other three methods swap the signs, so bottom-right is (14, 0, 17).
        /// </summary>
        public Vector3 GetTopLeftCorner()
        {
            return new Vector3(transform.position.x - outerBounds.bounds.size.x / 2, transform.position.y, transform.position.z + outerBounds.bounds.size.z / 2);
        }

        public Vector3 GetTopRightCorner()
        {
            return new Vector3(transform.position.x + outerBounds.bounds.size.x / 2, transform.position.y, transform.position.z + outerBounds.bounds.size.z / 2);
        }

        public Vector3 GetBottomLeftCorner()
        {
            return new Vector3(transform.position.x - outerBounds.bounds.size.x / 2, transform.position.y, transform.position.z - outerBounds.bounds.size.z / 2);
        }

        public Vector3 GetBottomRightCorner()
        {
            return new Vector3(transform.position.x + outerBounds.bounds.size.x / 2, transform.position.y, transform.position.z - outerBounds.bounds.size.z / 2);
        }

        /// <summary>
        /// Sums buildingBounty over all eight lists, so the result reflects the last PopulateBlock
        /// call. Buildings with a level outside 1–8 contribute nothing, and an empty block gives 0.
        /// Eaten buildings still count, since the flag is not checked here.
        /// </summary>
        public int TotalBlockBounty()
        {
            int totalBounty = 0;

            for (int i = 0; i < buildingsLvl1.Count; i++)
            {
                totalBounty += buildingsLvl1[i].buildingBounty;
            }

            for (int i = 0; i < buildingsLvl2.Count; i++)
            {
                totalBounty += buildingsLvl2[i].buildingBounty;
            }

            for (int i = 0; i < buildingsLvl3.Count; i++)
            {
                totalBounty += buildingsLvl3[i].buildingBounty;
            }

            for (int i = 0; i < buildingsLvl4.Count; i++)
            {
                totalBounty += buildingsLvl4[i].buildingBounty;
            }

            for (int i = 0; i < buildingsLvl5.Count; i++)
            {
                totalBounty += buildingsLvl5[i].buildingBounty;
            }

            for (int i = 0; i < buildingsLvl6.Count; i++)
            {
                totalBounty += buildingsLvl6[i].buildingBounty;
            }

            for (int i = 0; i < buildingsLvl7.Count; i++)
            {
                totalBounty += buildingsLvl7[i].buildingBounty;
            }

            for (int i = 0; i < buildingsLvl8.Count; i++)
            {
                totalBounty += buildingsLvl8[i].buildingBounty;
            }

            return totalBounty;
        }

        /// <summary>
        /// Returns the first uneaten building in list order for level 1 or 2, ignoring the targeted
        /// flag and distance. Any other level, such as 5, searches level 1 instead. The result is
        /// null when every candidate is eaten or the list is empty.
        /// </summary>
        public BuildingEntity FindEatableBuilding(int buildingLvl)
        {
            switch (buildingLvl)
            {
                case 1:
                    for (int i = 0; i < buildingsLvl1.Count; i++)
                    {
                        if (!buildingsLvl1[i].eaten)
                        {
                            return buildingsLvl1[i];
                        }
                    }
                    break;
                case 2:
                    for (int i = 0; i < buildingsLvl2.Count; i++)
                    {
                        if (!buildingsLvl2[i].eaten)
                        {
                            return buildingsLvl2[i];
                        }
                    }
                    break;
                default:
                    for (int i = 0; i < buildingsLvl1.Count; i++)
                    {
                        if (!buildingsLvl1[i].eaten)
                        {
                            return buildingsLvl1[i];
                        }
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// This is used to find a building. It returns the closest non-eaten building to the location passed in. It mainly
        /// used to find the next building for vehicles, as they spawn and rotate to the building target.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="buildingLvl"></param>
        /// <returns></returns>
        public BuildingEntity FindEatableBuilding(Vector3 location, int buildingLvl)
        {
            // A candidate must be both uneaten and not targeted.
            List<BuildingEntity> validBuildings = new List<BuildingEntity>();

            switch (buildingLvl)
            {
                case 1:
                    for (int i = 0; i < buildingsLvl1.Count; i++)
                    {
                        if (!buildingsLvl1[i].eaten && !buildingsLvl1[i].targeted)
                        {
                            validBuildings.Add(buildingsLvl1[i]);
                        }
                    }
                    break;
                case 2:
                    for (int i = 0; i < buildingsLvl2.Count; i++)
                    {
                        if (!buildingsLvl2[i].eaten && !buildingsLvl2[i].targeted)
                        {
                            validBuildings.Add(buildingsLvl2[i]);
                        }
                    }
                    break;
                case 3:
                    for (int i = 0; i < buildingsLvl3.Count; i++)
                    {
                        if (!buildingsLvl3[i].eaten && !buildingsLvl3[i].targeted)
                        {
                            validBuildings.Add(buildingsLvl3[i]);
                        }
                    }
                    break;
                case 4:
                    for (int i = 0; i < buildingsLvl4.Count; i++)
                    {
                        if (!buildingsLvl4[i].eaten && !buildingsLvl4[i].targeted)
                        {
                            validBuildings.Add(buildingsLvl4[i]);
                        }
                    }
                    break;
                case 5:
                    for (int i = 0; i < buildingsLvl5.Count; i++)
                    {
                        if (!buildingsLvl5[i].eaten && !buildingsLvl5[i].targeted)
                        {
                            validBuildings.Add(buildingsLvl5[i]);
                        }
                    }
                    break;
                case 6:
                    for (int i = 0; i < buildingsLvl6.Count; i++)
                    {
                        if (!buildingsLvl6[i].eaten && !buildingsLvl6[i].targeted)
                        {
                            validBuildings.Add(buildingsLvl6[i]);
                        }
                    }
                    break;
                case 7:
                    for (int i = 0; i < buildingsLvl7.Count; i++)
                    {
                        if (!buildingsLvl7[i].eaten && !buildingsLvl7[i].targeted)
                        {
                            validBuildings.Add(buildingsLvl7[i]);
                        }
                    }
                    break;
                case 8:
                    for (int i = 0; i < buildingsLvl8.Count; i++)
                    {
                        if (!buildingsLvl8[i].eaten && !buildingsLvl8[i].targeted)
                        {
                            validBuildings.Add(buildingsLvl8[i]);
                        }
                    }
                    break;
                default:
                    // Levels outside 1–8 gather no candidates here, so they always reach the
                    // fallback below.
                    break;
            }

            // When the requested level yields nothing, levels 1 and 2 are pooled as a fallback; a
            // level-1 request skips this because level 1 was already searched. For a level-2
            // request only level 1 can add entries, since level 2 was just found empty.
            if (validBuildings.Count == 0 && buildingLvl != 1)
            {
                for (int i = 0; i < buildingsLvl1.Count; i++)
                {
                    if (!buildingsLvl1[i].eaten && !buildingsLvl1[i].targeted)
                    {
                        validBuildings.Add(buildingsLvl1[i]);
                    }
                }

                for (int i = 0; i < buildingsLvl2.Count; i++)
                {
                    if (!buildingsLvl2[i].eaten && !buildingsLvl2[i].targeted)
                    {
                        validBuildings.Add(buildingsLvl2[i]);
                    }
                }
            }


            // A linear scan finds the smallest straight-line distance to each building's transform
            // position. The strict comparison keeps the earlier entry on ties, so level-1
            // candidates win ties in the fallback pool. Null is returned when there is no
            // candidate.
            float closestDistance = float.PositiveInfinity;
            BuildingEntity closestBuilding = null;

            for (int i = 0; i < validBuildings.Count; i++)
            {
                float distanceToBuilding = Vector3.Distance(location, validBuildings[i].transform.position);

                if (distanceToBuilding < closestDistance)
                {
                    closestBuilding = validBuildings[i];
                    closestDistance = distanceToBuilding;
                }
            }

            return closestBuilding;
        }
    }
}
