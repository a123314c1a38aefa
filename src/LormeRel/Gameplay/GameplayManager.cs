/*
 * Runs the match lifecycle as a scene-wide singleton. SetUpGame rebuilds the city, resets the
 * player, crown, pointers and death markers, spawns bots for the chosen mode and records each
 * participant in entitiesInPlay. StartGame then activates play, starts the countdown coroutine and
 * schedules a powerup spawn. During play, the progress methods reschedule themselves once per
 * second with Invoke. The match ends when the timer runs out or when CheckRemainingBots counts the
 * last bot out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LormeRel.AI;
using LormeRel.City;

namespace LormeRel.Gameplay
{
    public class GameplayManager : MonoBehaviour
    {
        #region Members
        
        /// <summary>
        /// Assigned in Awake; the last instance to wake replaces any earlier one.
        /// </summary>
        public static GameplayManager instance;

        public GameMode gameMode;

        public Player player;
        public Crown crown;

        /// <summary>
        /// Match lengths in seconds, passed to SetTimer by StartGame.
        /// </summary>
        public float battleTime = 120.0f;
        public float classicTime = 120.0f;
        public float soloTime = 120.0f;
        public float powerUpDuration = 30.0f;

        public List<int> expLevels = new List<int>();
        public List<int> rewardLevels = new List<int>();
        public List<int> summonerLevels = new List<int>();

        public int summonerLevel = 1;

        public int numberOfPowers = 3;
        /// <summary>
        /// Delay in seconds before the single powerup spawn that StartGame schedules.
        /// </summary>
        public float powerUpSpawnTime = 30.0f;

        [Space(15)]

        [Header("--- Gameplay UI Pointers ---")]
        public Canvas pointerCanvas;
        public GameObject uiPointerPrefab;
        public GameObject powerupUIPointerPrefab;

        public List<UIPointer> uiPointers = new List<UIPointer>();
        public List<UIPointer> powerupUIPointers = new List<UIPointer>();

        [Range(0, 1)]
        public float chanceOfPowerUp;

        /// <summary>
        /// True until CheckFirstBlood is first called after SetUpGame.
        /// </summary>
        private bool canFirstBlood = true;
        public List<EntityData> entitiesInPlay = new List<EntityData>();

        private float startTime;
        private float endTime;
        private Coroutine timer;

        private int activeBots;

        [System.Serializable]
        public class EntityData
        {
            public GameplayEntity entity;
            /// <summary>
            /// Stays at -1 until SetUpGame gives every entry the participant count.
            /// </summary>
            public int entityRanking = -1;

            public EntityData() { }

            public EntityData(GameplayEntity _entity)
            {
                entity = _entity;
            }

            public void SetRank(int newRank) { entityRanking = newRank; }
        }

        [System.Serializable]
        public enum Powerups
        {
            NONE,
            SPEED,
            SIZE,
            INVINCIBLE
        }

        private int totalCityBounty;

        #endregion

        #region Unity Methods

        private void Awake()
        {
            instance = this;
            Application.targetFrameRate = 30;
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// Prepares the idle menu: the saved character is applied and the player is placed at the
        /// first spawn point, facing 180° about Y. Bots, crown, pointers and death markers are
        /// reset or hidden. CancelInvoke with no arguments stops every pending Invoke on this
        /// component, which ends any progress loop or powerup spawn left over from a match.
        /// </summary>
        public void SetUpMenu()
        {
            BlockManager.instance.GenerateCity();
            player.SelectCharacter(SaveManager.instance.GetCharacterNum());
            player.MovePlayer(BlockManager.instance.spawnPoints[0].position, new Vector3(0.0f, 180.0f, 0.0f), false);
            BotManager.instance.ToggleBots(false);
            ResetPointers();
            CancelInvoke();
            crown.ResetCrown();
            crown.gameObject.SetActive(false);
            DeathMarkerManager.instance.ResetDeathMarkers();
        }

        /// <summary>
        /// Must run before StartGame, which relies on the participant list, the cleared timer and
        /// the cancelled invokes prepared here.
        /// </summary>
        public void SetUpGame()
        {
            BlockManager.instance.GenerateCity();
            player.MovePlayer(BlockManager.instance.spawnPoints[0].position, new Vector3(0.0f, 180.0f, 0.0f), true);
            BotManager.instance.ToggleBots(false);
            player.ResetEntity();
            crown.ResetCrown();
            ResetPointers();
            CancelInvoke();
            canFirstBlood = true;
            DeathMarkerManager.instance.ResetDeathMarkers();

            UIReference.instance.DisableGameplayUI();
            UIReference.instance.UpdatePlayerName(player.entityName);

            if (timer != null)
            {
                StopCoroutine(timer);
            }
            timer = null;

            switch (gameMode)
            {
                case GameMode.Battle:
                    // Battle and Classic each spawn six bots scaled by GetDifficultyLevel. Solo
                    // spawns none, so entitiesInPlay then holds only the player. The "Players
                    // left" label adds one to activeBots to count the player.
                    BotManager.instance.SpawnBots(6, BlockManager.instance.spawnPoints, GetDifficultyLevel());
                    UIReference.instance.UpdatePlayerKills("Players left: " + (activeBots + 1));
                    AmplitudeManager.instance.LogEvent("Start_Game_Battle");
                    break;
                case GameMode.Classic:
                    BotManager.instance.SpawnBots(6, BlockManager.instance.spawnPoints, GetDifficultyLevel());
                    UIReference.instance.UpdatePlayerKills("Kills: " + 0);
                    AmplitudeManager.instance.LogEvent("Start_Game_Classic");
                    break;
                case GameMode.Solo:
                    AmplitudeManager.instance.LogEvent("Start_Game_Solo");
                    break;
                default:
                    break;
            }

            entitiesInPlay.Clear();
            EntityData entityData = new EntityData(player);
            entitiesInPlay.Add(entityData);
            // Bots are collected in list order until the first inactive one, so later bots are
            // skipped even if they are active.
            for (int i = 0; i < BotManager.instance.bots.Count; i++)
            {
                if (!BotManager.instance.bots[i].gameObject.activeSelf)
                {
                    break;
                }

                entityData = new EntityData(BotManager.instance.bots[i]);
                entitiesInPlay.Add(entityData);
            }

            // Every participant starts at the lowest rank, equal to the participant count: seven
            // for the player plus six bots.
            for (int i = 0; i < entitiesInPlay.Count; i++)
            {
                entitiesInPlay[i].SetRank(entitiesInPlay.Count);
            }
        }

        /// <summary>
        /// Each mode starts its own countdown and a one-shot powerup spawn. Battle and Classic also
        /// start the bots, show the crown and begin the once-per-second ranking refresh. Solo
        /// instead captures the city's total bounty for its progress ratio.
        /// </summary>
        public void StartGame()
        {
            player.active = true;
            player.StartPowerupCountdown();

            switch (gameMode)
            {
                case GameMode.Battle:
                    SetTimer(battleTime);
                    UIReference.instance.EnableGameplayRanking();
                    UpdateBattleModeProgress();
                    BotManager.instance.StartBots();
                    Invoke("SpawnPowerUp", powerUpSpawnTime);

                    crown.gameObject.SetActive(true);

                    break;
                case GameMode.Classic:
                    SetTimer(classicTime);
                    UIReference.instance.EnableGameplayRanking();
                    UpdateClassicModeProgress();
                    BotManager.instance.StartBots();
                    Invoke("SpawnPowerUp", powerUpSpawnTime);

                    crown.gameObject.SetActive(true);
                    break;
                case GameMode.Solo:
                    SetTimer(soloTime);
                    // The stored best is shown only when it is non-zero, truncated by the int
                    // cast, so 67.8 shows as "67%".
                    if (SaveManager.instance.GetHighScore() != 0.0f)
                    {
                        UIReference.instance.UpdatePlayerKills("Best: " + ((int)SaveManager.instance.GetHighScore()).ToString() + "%");
                    }
                    totalCityBounty = BlockManager.instance.TotalCityBounty();
                    UpdateSoloModeProgress();
                    Invoke("SpawnPowerUp", powerUpSpawnTime);
                    break;
                default:
                    break;
            }
        }

        public void SetBotCount(int numOfBots)
        {
            activeBots = numOfBots;
        }

        /// <summary>
        /// Called once for each bot knocked out. In Battle, one remaining bot means two
        /// participants, so the third rank bar is hidden. At zero bots the timer stops and the app
        /// goes to GameOver, ending the match early.
        /// </summary>
        public void CheckRemainingBots()
        {
            activeBots--;
            if (gameMode == GameMode.Battle)
            {
                UIReference.instance.UpdatePlayerKills("Players left: " + (activeBots + 1));
                if (activeBots == 1)
                {
                    UIReference.instance.DisableRank3Bar();
                }
            }
            

            if (activeBots == 0)
            {
                CancelInvoke("UpdateBattleModeProgress");
                if (timer != null)
                {
                    StopCoroutine(timer);
                }
                timer = null;
                StateManager.instance.ChangeState(AppState.GameOver);
            }
        }

        #endregion

        #region Timer Methods

        /// <summary>
        /// Stops any running countdown first, so a second call replaces it instead of running two.
        /// </summary>
        private void SetTimer(float timeLimit)
        {
            if (timer != null)
            {
                StopCoroutine(timer);
            }
            timer = StartCoroutine(Timer(timeLimit));
        }

        /// <summary>
        /// The deadline is fixed against Time.time when the coroutine starts. The first update is
        /// an m:ss string: 125 s gives Floor(125/60)=2 and Floor(125%60)=5, shown as "2:05". After
        /// that, the loop passes raw seconds to the float overload of UpdateTimer once per frame.
        /// </summary>
        private IEnumerator Timer(float timeLimit)
        {
            endTime = Time.time + timeLimit;

            float remainingTime = endTime - Time.time;
            UIReference.instance.UpdateTimer(Mathf.Floor(remainingTime / 60).ToString("0") + ":" + Mathf.Floor(remainingTime % 60).ToString("00"));
            while (Time.time < endTime)
            {
                remainingTime = endTime - Time.time;
                UIReference.instance.UpdateTimer(remainingTime);
                yield return new WaitForEndOfFrame();
            }

            // On timeout, Battle cleans up through StopBattleMode, while Classic and Solo only log
            // end events. Every mode then switches to GameOver and blanks the timer text.
            if (gameMode == GameMode.Battle)
            {
                StopBattleMode();
            }
            else if (gameMode == GameMode.Classic)
            {
                AmplitudeManager.instance.LogEvent("End_Game_Classic");
                AmplitudeManager.instance.LogEvent("kills per game", "Kill Count", player.kills);
                AmplitudeManager.instance.LogEvent("deaths per game", "Death Count", player.deaths);
            }
            else if (gameMode == GameMode.Solo)
            {
                AmplitudeManager.instance.LogEvent("End_Game_Solo");
            }

            UIReference.instance.StopTimerFlash();
            StateManager.instance.ChangeState(AppState.GameOver);
            UIReference.instance.UpdateTimer("");
            timer = null;
        }

        #endregion

        #region UI Methods

        /// <summary>
        /// Reuses and reactivates the first pointer whose inUse is false. Only when every pooled
        /// pointer is busy is a new one instantiated under pointerCanvas and added to the pool; the
        /// powerup overload below does the same with its own pool and prefab.
        /// </summary>
        public void AssignPointers(Bot botToPointAt)
        {
            // Check if any pointers are available
            for (int i = 0; i < uiPointers.Count; i++)
            {
                if (!uiPointers[i].inUse)
                {
                    uiPointers[i].gameObject.SetActive(true);
                    uiPointers[i].InitPointer(botToPointAt);
                    return;
                }
            }

            // If not, instantiate a new one
            UIPointer assignedPointer = Instantiate(uiPointerPrefab, pointerCanvas.transform).GetComponent<UIPointer>();
            uiPointers.Add(assignedPointer);
            assignedPointer.InitPointer(botToPointAt);
        }

        public void AssignPointers(VehicleEntity vehicleEntity)
        {
            // Check if any pointers are available
            for (int i = 0; i < powerupUIPointers.Count; i++)
            {
                if (!powerupUIPointers[i].inUse)
                {
                    powerupUIPointers[i].gameObject.SetActive(true);
                    powerupUIPointers[i].InitPointer(vehicleEntity);
                    return;
                }
            }

            // If not, instantiate a new one
            UIPointer assignedPointer = Instantiate(powerupUIPointerPrefab, pointerCanvas.transform).GetComponent<UIPointer>();
            powerupUIPointers.Add(assignedPointer);
            assignedPointer.InitPointer(vehicleEntity);
        }

        /// <summary>
        /// Resets and hides every pooled pointer without removing it, so the next AssignPointers
        /// call can reuse it.
        /// </summary>
        public void ResetPointers()
        {
            for (int i = 0; i < uiPointers.Count; i++)
            {
                uiPointers[i].ResetPointer();
                uiPointers[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < powerupUIPointers.Count; i++)
            {
                powerupUIPointers[i].ResetPointer();
                powerupUIPointers[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Invoked by name from StartGame. It does nothing unless the app is still in the GamePlay
        /// state.
        /// </summary>
        private void SpawnPowerUp()
        {
            if (StateManager.instance.currentState == AppState.GamePlay)
            {
                BlockManager.instance.SpawnPowerUpVehicle(numberOfPowers);
            }
        }

        /// <summary>
        /// Scans thresholds from the last index down and returns index divided by list length for
        /// the first threshold the saved session count reaches. With [0, 5, 20, 50] and 22
        /// sessions, index 2 matches and the result is 2/4 = 0.5. The maximum is (Count−1)/Count.
        /// An empty list, or a count below every threshold, gives 0.
        /// </summary>
        public float GetDifficultyLevel()
        {
            // The Summoner levels
            for (int i = (summonerLevels.Count - 1); i > -1; i--)
            {
                if (SaveManager.instance.GetSessionCount() >= summonerLevels[i])
                {
                    return (float)i / summonerLevels.Count;
                }
            }

            return 0.0f;
        }

        public void SetGameMode(GameMode newGameMode)
        {
            gameMode = newGameMode;
            // The saved int is what UIPlayPanel reads back to restore the selection.
            SaveManager.instance.SetGameMode((int)newGameMode);
        }

        /// <summary>
        ///  Updates the Ranking Panel
        /// </summary>
        private void UpdateBattleModeProgress()
        {
            // Reschedules itself every second until cancelled. The XP fraction is experience
            // gained since the last level over levelExp: currentExp 150, lastLevelExp 100 and
            // levelExp 200 give 0.25.
            UIReference.instance.UpdateRanking(entitiesInPlay);
            UIReference.instance.UpdateXpBar((float)(player.currentExp - player.lastLevelExp) / player.levelExp);
            Invoke("UpdateBattleModeProgress", 1.0f);
        }

        public void StopBattleMode()
        {
            Debug.Log("Stopping battle mode checks");
            CancelInvoke("UpdateBattleModeProgress");
            CancelInvoke("SpawnPowerUp");

            AmplitudeManager.instance.LogEvent("End_Game_Battle");
            AmplitudeManager.instance.LogEvent("kills per game", "Kill Count", player.kills);
            AmplitudeManager.instance.LogEvent("deaths per game", "Death Count", player.deaths);

            if (timer != null)
            {
                StopCoroutine(timer);
            }
            timer = null;
        }

        /// <summary>
        /// Same loop as the battle version. No call cancels it by name, so only the parameterless
        /// CancelInvoke in the setup methods stops it.
        /// </summary>
        private void UpdateClassicModeProgress()
        {
            UIReference.instance.UpdateRanking(entitiesInPlay);
            UIReference.instance.UpdateXpBar((float)(player.currentExp - player.lastLevelExp) / player.levelExp);
            Invoke("UpdateClassicModeProgress", 1.0f);
        }

        private void UpdateSoloModeProgress()
        {
            // Progress is the player's experience over the city's total bounty; 300 of 1200 gives
            // 0.25.
            UIReference.instance.UpdateSoloModeProgress((float)player.currentExp / totalCityBounty);
            Invoke("UpdateSoloModeProgress", 1.0f);
        }

        public void UpdateKills(int killCount)
        {
            if (gameMode == GameMode.Classic)
            {
                UIReference.instance.UpdatePlayerKills("Kills: " + killCount);
            }
        }

        /// <summary>
        /// Returns true only on the first call after SetUpGame; every later call returns false.
        /// </summary>
        public bool CheckFirstBlood()
        {
            if (canFirstBlood)
            {
                canFirstBlood = false;
                return true;
            }

            return canFirstBlood;
        }

        /// <summary>
        /// Same ratio as the solo bar, but as a percentage, so 300 of 1200 gives 25. The high score
        /// is saved only when this value beats it.
        /// </summary>
        public float GetSoloCompletion()
        {
            float currentCompletion = (float)player.currentExp / totalCityBounty * 100.0f;
            if (currentCompletion > SaveManager.instance.GetHighScore())
            {
                SaveManager.instance.SetHighScore(currentCompletion);
            }
            return currentCompletion;
        }

        #endregion

        #region Powerup Methods

        public int GetActiveBots()
        {
            return activeBots;
        }

        public void SetAwardRandomPowerup(bool shouldReward)
        {
            awardRandomPowerup = shouldReward;
        }

        public bool GetAwardRandomPowerup()
        {
            return awardRandomPowerup;
        }

        public bool awardRandomPowerup = false;

        public void QueueUpPowerUp(int powerUpNum)
        {
            // Adding one maps onto the enum values after NONE. Argument 0 queues a free speed
            // boost, 1 a size boost and 2 an invincibility boost; any other value does nothing.
            switch ((Powerups)(powerUpNum+1))
            {
                case Powerups.SPEED:
                    SaveManager.instance.SetFreeBoostSpeedCount(1);
                    break;
                case Powerups.SIZE:
                    SaveManager.instance.SetFreeBoostSizeCount(1);
                    break;
                case Powerups.INVINCIBLE:
                    SaveManager.instance.SetFreeInvisibilityCount(1);
                    break;
                default:
                    break;
            }
        }

        public void UsePowerUp(Powerups powerUp)
        {
            switch (powerUp)
            {
                case Powerups.SPEED:
                    UseSpeedBoost();
                    break;
                case Powerups.SIZE:
                    UseSizeBoost();
                    break;
                case Powerups.INVINCIBLE:
                    UseInvincibilityBoost();
                    break;
                default:
                    break;
            }
        }

        private void UseSpeedBoost()
        {
            // The size boost below takes no duration from this manager, unlike speed and
            // invincibility.
            player.ModifySpeed(2.0f, powerUpDuration);
        }

        private void UseSizeBoost()
        {
            player.SizeBoost();
        }

        private void UseInvincibilityBoost()
        {
            player.InvincibilityBoost(powerUpDuration);
        }

        #endregion
    }
}
