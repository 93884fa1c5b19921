using UnityEngine;

/// <summary>
/// Prefs for flags kept apart from the settings (the no-ads purchase): booleans stored as 0 or 1 in
/// PlayerPrefs.
/// </summary>
public static class SPrefs
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static bool GetBool(string key)
    {
        return PlayerPrefs.GetInt(key) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
