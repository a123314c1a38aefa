/*
 * Builds a grid of randomly chosen, randomly rotated city blocks centred on the world origin. It
 * may place one path-following vehicle on each block and frames the grid's outer edges with end
 * pieces. GenerateCity first tears down the previous city through ClearCity, then fills cityBlocks
 * and spawnedVehicles, which every later call reads. SpawnPowerUpVehicle fills blocks that still
 * lack a vehicle, TotalCityBounty sums block bounties, and the nearest-block queries scan
 * cityBlocks linearly. A static instance, set in Awake, lets other scripts reach the manager.
 */
using LormeRel.Gameplay;
using System.Collections.Generic;
using UnityEngine;

namespace LormeRel.City
{
    public class BlockManager : MonoBehaviour
    {
        /// <summary>
        /// Overwritten by each BlockManager's Awake, so with several in a scene the last one to
        /// wake is kept.
        /// </summary>
        public static BlockManager instance;

        [Header("--- City Generation Settings ---")]
        public float cityBlockSize = 10;
        /// <summary>
        /// Number of block columns, laid out along X.
        /// </summary>
        public int cityLength = 4;
        /// <summary>
        /// Number of block rows, laid out along Z.
        /// </summary>
        public int cityWidth = 4;
        public List<GameObject> blockPrefabs = new List<GameObject>();
        public List<GameObject> vehiclePrefabs = new List<GameObject>();
        /// <summary>
        /// Every vehicle created here, power-up vehicles included; ClearCity destroys them on their
        /// own because they aren't parented to blocks.
        /// </summary>
        public List<GameObject> spawnedVehicles = new List<GameObject>();
        [Space(10)]
        public List<Block> cityBlocks = new List<Block>();

        public GameObject endPiece;
        public GameObject endPieceCorner;

        public List<Transform> spawnPoints = new List<Transform>();

        [Range(0, 1)]
        public float vehicleChance;

        public GameObject powerUpVehicle;
        /// <summary>
        /// Moved to the bottom-left corner of the middle block on each generation.
        /// </summary>
        public Transform spawnPointParent;

        /// <summary>
        /// Set by GenerateCity to the outer edges of the grid; see the worked example there.
        /// </summary>
        public float maxXbounds;
        public float maxZBounds;
        public float minXBounds;
        public float minZbounds;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Steps by cityBlockSize from the most negative corner, column by column along X and row
        /// by row along Z. Requires a non-empty blockPrefabs, and a non-empty vehiclePrefabs
        /// whenever a vehicle spawns, since prefab indexes are drawn from their counts.
        /// </summary>
        public void GenerateCity()
        {
            ClearCity();

            // With cityBlockSize 10 and cityLength 4, startingX is -20 and block centres land at
            // -20, -10, 0 and 10. minXBounds becomes -25 and maxXbounds 10*3/2 = 15, half a block
            // beyond the first and last centres. Z follows the same rule with cityWidth.
            float startingX = -(cityBlockSize * cityLength) / 2;
            float workingZ = -(cityBlockSize * cityWidth) / 2;

            minXBounds = startingX - (cityBlockSize / 2);
            minZbounds = workingZ - (cityBlockSize / 2);

            maxXbounds = (cityBlockSize * (cityLength - 1)) / 2;
            maxZBounds = (cityBlockSize * (cityWidth - 1)) / 2;

            for (int column = 0; column < cityLength; column++)
            {
                // Reset for each column, since the inner loop advances it to the far edge.
                workingZ = -(cityBlockSize * cityWidth) / 2;
                for (int row = 0; row < cityWidth; row++)
                {
                    GameObject newBlock = Instantiate(blockPrefabs[Random.Range(0, blockPrefabs.Count)]);
                    newBlock.transform.position = new Vector3(startingX, 0, workingZ);
                    // Gives 0 to 3 quarter turns, because the int overload of Random.Range
                    // excludes its upper bound.
                    newBlock.transform.Rotate(new Vector3(0, 90 * Random.Range(0, 4), 0));
                    Block block = newBlock.GetComponent<Block>();
                    cityBlocks.Add(block);

                    if (Random.Range(0, 1f) <= vehicleChance)
                    {
                        GameObject newVehicle = Instantiate(vehiclePrefabs[Random.Range(0, vehiclePrefabs.Count)]);
                        VehicleEntity carComp = newVehicle.GetComponent<VehicleEntity>();
                        // The vehicle drives that block's path. Recording it in blockVehicle keeps
                        // SpawnPowerUpVehicle from adding a second vehicle to the block.
                        carComp.InitVehicle(block.carPathNodes);
                        spawnedVehicles.Add(newVehicle);
                        block.blockVehicle = carComp;
                    }

                    // Integer division picks the middle block; in a 4 by 4 grid that is column 2,
                    // row 2, the block centred at the origin.
                    if (column == cityLength / 2 && row == cityWidth / 2)
                    {
                        spawnPointParent.position = block.GetBottomLeftCorner();
                    }

                    // Corner pieces go only on the four grid corners, each rotated to face
                    // outward. With a single row or column several cases match, but the else-if
                    // chain places only the first.
                    if (column == 0 && row == 0)
                    {
                        GameObject endingCorner = Instantiate(endPieceCorner);
                        endingCorner.transform.position = block.GetBottomLeftCorner();
                        endingCorner.transform.Rotate(new Vector3(0, 90, 0), Space.World);
                        endingCorner.transform.parent = block.transform;

                    }
                    else if (column == 0 && row == cityWidth - 1)
                    {
                        GameObject endingCorner = Instantiate(endPieceCorner);
                        endingCorner.transform.position = block.GetTopLeftCorner();
                        endingCorner.transform.Rotate(new Vector3(0, 180, 0), Space.World);
                        endingCorner.transform.parent = block.transform;

                    }
                    else if (column == cityLength - 1 && row == 0)
                    {
                        GameObject endingCorner = Instantiate(endPieceCorner);
                        endingCorner.transform.position = block.GetBottomRightCorner();
                        endingCorner.transform.parent = block.transform;

                    }
                    else if (column == cityLength - 1 && row == cityWidth - 1)
                    {
                        GameObject endingCorner = Instantiate(endPieceCorner);
                        endingCorner.transform.position = block.GetTopRightCorner();
                        endingCorner.transform.Rotate(new Vector3(0, 270, 0), Space.World);
                        endingCorner.transform.parent = block.transform;
                    }

                    // The edge checks are independent, so a corner block gets two edge pieces
                    // besides its corner piece. Parenting each piece to its block lets ClearCity
                    // remove it with the block.
                    if (column == 0)
                    {
                        GameObject endingPieceLeft = Instantiate(endPiece);
                        endingPieceLeft.transform.position = block.GetTopLeftCorner();
                        endingPieceLeft.transform.Rotate(new Vector3(0, 90, 0), Space.World);
                        endingPieceLeft.transform.parent = block.transform;
                    }
                    if (row == 0)
                    {
                        GameObject endingPiece = Instantiate(endPiece);
                        endingPiece.transform.position = block.GetBottomLeftCorner();
                        endingPiece.transform.parent = block.transform;
                    }

                    if (column == cityLength - 1)
                    {
                        GameObject endingPiece = Instantiate(endPiece);
                        endingPiece.transform.position = block.GetBottomRightCorner();
                        endingPiece.transform.Rotate(new Vector3(0, 270, 0), Space.World);
                        endingPiece.transform.parent = block.transform;
                    }

                    if (row == cityWidth - 1)
                    {
                        GameObject endingPiece = Instantiate(endPiece);
                        endingPiece.transform.position = block.GetTopRightCorner();
                        endingPiece.transform.Rotate(new Vector3(0, 180, 0), Space.World);
                        endingPiece.transform.parent = block.transform;
                    }

                    workingZ += cityBlockSize;
                }
                startingX += cityBlockSize;
            }
        }

        /// <summary>
        /// Destroys every generated block, with its parented end pieces, and every spawned vehicle.
        /// It then empties both lists so the next generation starts from nothing. Unity destroys
        /// objects at the end of the frame, so they stay in the scene until then.
        /// </summary>
        public void ClearCity()
        {
            for (int i = 0; i < cityBlocks.Count; i++)
            {
                Destroy(cityBlocks[i].gameObject);
            }

            for (int i = 0; i < spawnedVehicles.Count; i++)
            {
                Destroy(spawnedVehicles[i].gameObject);
            }
            cityBlocks.Clear();
            spawnedVehicles.Clear();
        }

        /// <summary>
        /// Places up to numOfVehicles power-up vehicles on random blocks whose blockVehicle is
        /// still unset, at most one per block. If fewer blocks are free than requested, it places
        /// as many as it can and logs.
        /// </summary>
        public void SpawnPowerUpVehicle(int numOfVehicles)
        {
            List<Block> availableSpawnBlocks = new List<Block>();

            //Find "Empty" Blocks
            for (int i = 0; i < cityBlocks.Count; i++)
            {
                if (cityBlocks[i].blockVehicle == null)
                {
                    availableSpawnBlocks.Add(cityBlocks[i]);
                }
            }

            //No Empty Block
            if (availableSpawnBlocks.Count == 0)
            {
                Debug.Log("No empty block to spawn a powerup");
                return;
            }

            for (int s = 0; s < numOfVehicles; s++)
            {
                if (availableSpawnBlocks.Count == 0)
                {
                    Debug.Log("No empty block to spawn a powerup");
                    return;
                }
                Block rndBlock = availableSpawnBlocks[Random.Range(0, availableSpawnBlocks.Count)];

                GameObject newVehicle = Instantiate(powerUpVehicle);
                VehicleEntity carComp = newVehicle.GetComponent<VehicleEntity>();
                carComp.SpawnWithPowerUp(rndBlock.carPathNodes);
                spawnedVehicles.Add(newVehicle);
                rndBlock.blockVehicle = carComp;
                // Removing the chosen block keeps it from being picked twice in the same call.
                availableSpawnBlocks.Remove(rndBlock);
            }
        }

        /// <summary>
        /// Adds up each block's own bounty total; an empty city gives 0.
        /// </summary>
        public int TotalCityBounty()
        {
            int bounty = 0;

            for (int i = 0; i < cityBlocks.Count; i++)
            {

                bounty += cityBlocks[i].TotalBlockBounty();
            }

            return bounty;
        }

        #region Pointers

        /// <summary>
        /// Finds the block whose transform position is nearest to location and delegates the search
        /// to it. cityBlocks must hold at least one block, as the search starts from cityBlocks[0].
        /// On equal distances the earlier block in the list wins, because the comparison is strict.
        /// </summary>
        public BuildingEntity FindEatableBuilding(Vector3 location, int buildingLvl)
        {
            //Find closest Block
            float closestDistance = float.PositiveInfinity;
            Block closestBlock = cityBlocks[0];
            float currentDist = 0;

            for (int i = 0; i < cityBlocks.Count; i++)
            {
                currentDist = Vector3.Distance(location, cityBlocks[i].transform.position);
                if (currentDist < closestDistance)
                {
                    closestBlock = cityBlocks[i];
                    closestDistance = currentDist;
                }
            }
            return closestBlock.FindEatableBuilding(location, buildingLvl);
        }

        /// <summary>
        /// Uses the same linear nearest-block search as FindEatableBuilding, but returns the block
        /// itself.
        /// </summary>
        public Block FindClosestBlock(Vector3 location)
        {
            //Find closest Block
            float closestDistance = float.PositiveInfinity;
            Block closestBlock = cityBlocks[0];
            float currentDist = 0;

            for (int i = 0; i < cityBlocks.Count; i++)
            {
                currentDist = Vector3.Distance(location, cityBlocks[i].transform.position);
                if (currentDist < closestDistance)
                {
                    closestBlock = cityBlocks[i];
                    closestDistance = currentDist;
                }
            }

            return closestBlock;
        }

        /// <summary>
        /// Returns the nearest block other than currentBlock. If currentBlock is the only block, no
        /// block passes the filter and cityBlocks[0] is returned, which is currentBlock.
        /// </summary>
        public Block FindNextClosestBlock(Vector3 location, Block currentBlock)
        {
            float closestDistance = float.PositiveInfinity;
            Block closestBlock = cityBlocks[0];
            float currentDist = 0;

            for (int i = 0; i < cityBlocks.Count; i++)
            {
                if (cityBlocks[i] == currentBlock)
                {
                    continue;
                }
                currentDist = Vector3.Distance(location, cityBlocks[i].transform.position);
                if (currentDist < closestDistance)
                {
                    closestBlock = cityBlocks[i];
                    closestDistance = currentDist;
                }
            }

            return closestBlock;
        }
        #endregion
    }
}
