using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LormeRel.Gameplay;

/// <summary>
/// Keeps the player's SaveData in save.json under the persistent data path; it is loaded in Awake
/// and written again after every change.
/// </summary>
public class SaveManager : MonoBehaviour
{
    public delegate void StarsUpdate();

    public static SaveManager instance;

    public bool loadedProfile;
    public event StarsUpdate updateStars;

    private SaveData saveData;
    private string savePath;

    private void Awake()
    {
        instance = this;
        savePath = Path.Combine(Application.persistentDataPath, "save.json");
        LoadProfile();
    }

    /// <summary>
    /// A first run starts from a fresh SaveData and gets a new userID, saved at once.
    /// </summary>
    private void LoadProfile()
    {
        if (File.Exists(savePath))
        {
            saveData = JsonUtility.FromJson<SaveData>(File.ReadAllText(savePath));
        }
        else
        {
            saveData = new SaveData();
        }

        if (saveData.userID == "")
        {
            saveData.userID = Guid.NewGuid().ToString();
            Save();
        }
        loadedProfile = true;
    }

    private void Save()
    {
        File.WriteAllText(savePath, JsonUtility.ToJson(saveData));
    }

    #region Stars and progress

    public int GetCurrentStars()
    {
        return saveData.currentStars;
    }

    /// <summary>
    /// Adds the amount (callers pass -cost to spend) and tells the wallet to show the new total.
    /// </summary>
    public void SetCurrentStars(int amount)
    {
        saveData.currentStars += amount;
        Save();
        if (updateStars != null)
            updateStars();
    }

    /// <summary>
    /// Sets the total without raising updateStars, as the wallet counts up to it itself.
    /// </summary>
    public void SetTotalStars(int total)
    {
        saveData.currentStars = total;
        Save();
    }

    public int GetSessionCount()
    {
        return saveData.sessionCount;
    }

    /// <summary>
    /// Adds the amount; the game over screen passes 1 per round.
    /// </summary>
    public void SetSessionsCount(int amount)
    {
        saveData.sessionCount += amount;
        Save();
    }

    public float GetHighScore()
    {
        return saveData.highScore;
    }

    public void SetHighScore(float highScore)
    {
        saveData.highScore = highScore;
        Save();
    }

    public int GetGameMode()
    {
        return saveData.gameMode;
    }

    public void SetGameMode(int gameMode)
    {
        saveData.gameMode = gameMode;
        Save();
    }

    #endregion

    #region Free power-ups

    public int GetFreeBoostSizeCount()
    {
        return saveData.freeSizeBoostCount;
    }

    public void SetFreeBoostSizeCount(int count)
    {
        saveData.freeSizeBoostCount = count;
        Save();
    }

    public int GetFreeBoostSpeedCount()
    {
        return saveData.freeSpeedBoostCount;
    }

    public void SetFreeBoostSpeedCount(int count)
    {
        saveData.freeSpeedBoostCount = count;
        Save();
    }

    public int GetFreeInvisibilityCount()
    {
        return saveData.freeInvisibilityCount;
    }

    public void SetFreeInvisibilityCount(int count)
    {
        saveData.freeInvisibilityCount = count;
        Save();
    }

    #endregion

    #region Character and skins

    public int GetCharacterNum()
    {
        return saveData.characterNum;
    }

    public void SetCharacterNum(int characterNum)
    {
        saveData.characterNum = characterNum;
        Save();
    }

    /// <summary>
    /// Empty on a first run; SkinManager.GetSkin then falls back to the first skin.
    /// </summary>
    public string GetSkinName()
    {
        return saveData.skinName;
    }

    public void SetSkinName(string skinName)
    {
        saveData.skinName = skinName;
        Save();
    }

    public void UnlockGulpieSkin(string skinName)
    {
        UnlockSkin(saveData.gulpieSkins, skinName);
    }

    public void UnlockDinoSkin(string skinName)
    {
        UnlockSkin(saveData.dinoSkins, skinName);
    }

    private void UnlockSkin(List<SaveData.Skin> savedSkins, string skinName)
    {
        SaveData.Skin savedSkin = savedSkins.Find(s => s.skinName == skinName);
        if (savedSkin == null)
        {
            savedSkin = new SaveData.Skin();
            savedSkin.skinName = skinName;
            savedSkins.Add(savedSkin);
        }
        savedSkin.locked = false;
        Save();
    }

    /// <summary>
    /// Unlocks in SkinManager's lists every skin the save records as unlocked.
    /// </summary>
    public void LoadSkins()
    {
        ApplyUnlocks(saveData.gulpieSkins, SkinManager.instance.gulpieSkins);
        ApplyUnlocks(saveData.dinoSkins, SkinManager.instance.dinoSkins);
    }

    private void ApplyUnlocks(List<SaveData.Skin> savedSkins, List<SkinManager.Skin> skins)
    {
        for (int i = 0; i < skins.Count; i++)
        {
            if (savedSkins.Exists(s => s.skinName == skins[i].skinName && !s.locked))
            {
                skins[i].locked = false;
            }
        }
    }

    #endregion

    #region Settings and account

    public bool GetVibration()
    {
        return saveData.vibration;
    }

    public string GetNextNotificationTime()
    {
        return saveData.nextNotTime;
    }

    public void SetNextNotificationTime(string nextNotTime)
    {
        saveData.nextNotTime = nextNotTime;
        Save();
    }

    public string GetUserID()
    {
        return saveData.userID;
    }

    public void UserSubscribed()
    {
        saveData.isSubscribed = true;
        Save();
    }

    #endregion
}
