/*
 * Wraps PlayerPrefs; SetInt calls PlayerPrefs.Save only when save is true.
 */
using UnityEngine;

public class PlayerSave
{
    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static void SetInt(string key, int value, bool save)
    {
        PlayerPrefs.SetInt(key, value);
        if (save)
        {
            PlayerPrefs.Save();
        }
    }
}
