using UnityEngine;

using PlatformServices;

/// <summary>
/// Market services: cloud key-value save and the leaderboard.
/// </summary>
public static class GlobalMarketHelper
{
    public static string CloudGetString(string mKey)
    {
        return Cloud.GetString(mKey);
    }

    public static void CloudSaveString(string mKey, string mValue)
    {
        Cloud.SetString(mKey, mValue);
    }

    /// <summary>
    /// Type 1 is the level reached, type 2 the total of levels won.
    /// </summary>
    public static void SubmitScore(int mType, long mScore)
    {
        Leaderboard.Submit(GlobalGameHelper.marketAppleLeaderBoardPrefix + mType.ToString(), mScore);
    }

    public static void ShowLeaderboard()
    {
        MessageBox.Show("Leaderboard", Leaderboard.Dump());
    }
}
