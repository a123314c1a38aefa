/*
 * Serializable container for every value the game persists: progress, owned items and skins,
 * settings, boost counts and timestamps kept as strings. Nested Skin and Item classes record
 * per-entry unlock state.
 */
using System;
using System.Collections.Generic;
using LormeRel;

[Serializable]
public class SaveData
{
    public string playerTitle = "";

    public int playerLevel;
    public int currentStars;
    public int playerSkinIndex;
    public float highScore;

    public int totalExp;
    public int sessionCount;

    /// <summary>
    /// The lists start empty rather than null on a new instance, so a fresh save can be iterated
    /// without checks.
    /// </summary>
    public List<Item> items = new List<Item>();
    public List<Skin> gulpieSkins = new List<Skin>();
    public List<Skin> dinoSkins = new List<Skin>();

    public int playerSize;
    public int characterNum;
    public string skinName = "";
    public int freeSpeedBoostCount;
    public int freeSizeBoostCount;
    public int freeInvisibilityCount;
    public bool removeAds;
    public int currentGameMode;
    public int gameMode;

    public bool isRewardSchedule;

    public int currentSpawnLocation;
    public bool muteMusic = true;
    public bool muteEffect = true;
    public bool vibration = true;

    public bool isSubscribed;

    //Time variables
    public string saveTimeString = new DateTime(2018, 1, 1).ToString();
    public string lastCollectedTime = "";
    public string nextGiftDate = "";
    public string nextNotTime = "";
    public string nextRewardTime = "";
    /// <summary>
    /// Streak counting starts at 1 rather than 0.
    /// </summary>
    public int rewardStreakCount = 1;
    public string userID = "";

    [Serializable]
    public class Skin
    {
        public string skinName = "";
        /// <summary>
        /// A new Skin entry starts locked.
        /// </summary>
        public bool locked = true;
    }

    [Serializable]
    public class Item
    {
        public string itemName = "";
        public int unlocked;
    }
}
