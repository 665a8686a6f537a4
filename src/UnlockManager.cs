/*
 * Keeps progress in PlayerPrefs as ints: a done flag for each level, keyed by its number, a count
 * of completed levels and a rate_used flag. Every write goes through Save, which flushes
 * PlayerPrefs to disk at once. Whether content is bought is only read from PluginManager.
 */
using UnityEngine;

public class UnlockManager
{
    public static UnlockManager instance = new UnlockManager();

    public static int currentLv;

    public bool IsContentBought()
    {
        return PluginManager.Instance.IsContentBought;
    }

    public bool GetLevelDone(int level)
    {
        return PlayerPrefs.GetInt("level_done_" + level, 0) == 1;
    }

    public void SetLevelDone(int level)
    {
        Save("level_done_" + level, 1);
    }

    public int GetLvCompleteCount()
    {
        return PlayerPrefs.GetInt("lv_complete_count", 0);
    }

    public void SaveLvCompleteCount()
    {
        // Reads and then adds one: a missing count reads as 0, so the first call stores 1.
        Save("lv_complete_count", GetLvCompleteCount() + 1);
    }

    public bool GetRateused()
    {
        return PlayerPrefs.GetInt("rate_used", 0) == 1;
    }

    public void SetRateused()
    {
        Save("rate_used", 1);
    }

    void Save(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
