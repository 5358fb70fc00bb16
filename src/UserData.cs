/*
 * Holds the static current level and PlayerPrefs key prefixes; LevelUp raises the saved highest
 * level to CurrentLevel + 1 only if that is larger.
 */
using UnityEngine;

/// <summary>
/// system's user data manager
/// </summary>
public class UserData : Singleton<UserData>
{
    public static string latestLevel = "max_level";
    public static string levelUnlock = "levelUnlock_";

    public static int CurrentLevel = 1;

    public void LevelUp()
    {
        if (PlayerPrefs.GetInt(latestLevel) < CurrentLevel + 1)
            PlayerPrefs.SetInt(latestLevel, CurrentLevel + 1);
    }

    public int GetLastestLevel()
    {
        return PlayerPrefs.GetInt(latestLevel);
    }
}
