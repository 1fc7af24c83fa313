using UnityEngine;

public static class Constants
{
    public static readonly string PREF_RANK_LEVEL = "pref_rank_level";

    /// <summary>
    /// The first element is the player's rank level, raised by one for each won round.
    /// </summary>
    public static int[] GetRankLevel()
    {
        return new int[] { PlayerPrefs.GetInt(PREF_RANK_LEVEL, 0) };
    }
}
