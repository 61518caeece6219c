using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using K4os.Hash.xxHash;

using PlatformServices;

/// <summary>
/// Shared helpers: coins, play counts, level progress (hashed like the save file), hashes,
/// seeded random picks, ads and the message box.
/// </summary>
public static class GlobalHelper
{
    public static List<GameObject> keepObjectList = new List<GameObject>();
    public static int screenShotNeeded = 0;
    //	plays in total (PlayerPrefs "PlayTimes") and in this run; MainController counts them
    public static int playTimes = 0;
    public static int playTimesNow = 0;

    static string levelDataText;
    static Dictionary<int, int[]> levelData;

    public static bool PlatformIsApple()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }

    public static int GetCoins()
    {
        return PlayerPrefs.GetInt("Coins");
    }

    public static void AddCoins(int mTotal)
    {
        PlayerPrefs.SetInt("Coins", GetCoins() + mTotal);
        PlayerPrefs.Save();
    }

    public static int GetPlayTimes()
    {
        playTimes = PlayerPrefs.GetInt("PlayTimes");
        return playTimes;
    }

    /// <summary>
    /// Level data is one PlayerPrefs text "world,level,levelMax,playTimes;..." with its hash in
    /// "LevelDataHash". A text whose hash does not match reads as no progress.
    /// </summary>
    static void LevelDataLoad()
    {
        string tData = PlayerPrefs.GetString("LevelData");
        if (levelData != null && tData == levelDataText) return;

        levelData = new Dictionary<int, int[]>();
        levelDataText = tData;
        if (LevelDataHash(tData) != PlayerPrefs.GetString("LevelDataHash")) return;

        foreach (string tWorld in tData.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] tValues = tWorld.Split(',');
            levelData[int.Parse(tValues[0])] = new int[] { int.Parse(tValues[1]), int.Parse(tValues[2]), int.Parse(tValues[3]) };
        }
    }

    static string LevelDataHash(string mData)
    {
        return MD5GetString(GlobalGameHelper.luckyHash + mData).Substring(5, 16);
    }

    /// <summary>
    /// {level, levelMax, levelMaxPlayTimes} of the world, level 1 of 1 unplayed when nothing is stored (so an unplayed world adds nothing to TotalLevel).
    /// </summary>
    public static int[] LevelDataRead(int mWorld)
    {
        LevelDataLoad();
        int[] tData;
        if (levelData.TryGetValue(mWorld, out tData)) return (int[])tData.Clone();
        return new int[] { 1, 1, 0 };
    }

    /// <summary>
    /// With mSave false the hash is written later by LevelDataSaveHash.
    /// </summary>
    public static void LevelDataSet(int mWorld, int mLevel, int mLevelMax, int mPlayTimes, bool mSave = true)
    {
        LevelDataLoad();
        levelData[mWorld] = new int[] { mLevel, mLevelMax, mPlayTimes };

        StringBuilder tData = new StringBuilder();
        foreach (var tPair in levelData)
        {
            tData.AppendFormat("{0},{1},{2},{3};", tPair.Key, tPair.Value[0], tPair.Value[1], tPair.Value[2]);
        }
        levelDataText = tData.ToString();
        PlayerPrefs.SetString("LevelData", levelDataText);

        if (mSave)
        {
            LevelDataSaveHash();
        }
    }

    public static void LevelDataSaveHash()
    {
        LevelDataLoad();
        PlayerPrefs.SetString("LevelDataHash", LevelDataHash(levelDataText));
        PlayerPrefs.Save();
    }

    public static string MD5GetString(string mStr)
    {
        using (MD5 tMd5 = MD5.Create())
        {
            byte[] tHash = tMd5.ComputeHash(Encoding.UTF8.GetBytes(mStr));
            StringBuilder tHex = new StringBuilder();
            foreach (byte b in tHash)
            {
                tHex.Append(b.ToString("x2"));
            }
            return tHex.ToString();
        }
    }

    public static uint RandomXXHashGetCode(string mStr)
    {
        byte[] tBytes = Encoding.UTF8.GetBytes(mStr);
        return XXH32.DigestOf(tBytes, 0, tBytes.Length);
    }

    /// <summary>
    /// n different values of min..max in random order.
    /// </summary>
    public static int[] RandomGetArray(int mMin, int mMax, int mTotal)
    {
        return RandomPick(mMin, mMax, mTotal, null);
    }

    /// <summary>
    /// As RandomGetArray, but every pick comes from the hash of the seed, so equal seeds give
    /// equal arrays.
    /// </summary>
    public static int[] RandomGetArrayBySeed(int mMin, int mMax, int mTotal, string mSeed)
    {
        return RandomPick(mMin, mMax, mTotal, mSeed);
    }

    static int[] RandomPick(int mMin, int mMax, int mTotal, string mSeed)
    {
        List<int> tValues = new List<int>();
        for (int i = mMin; i <= mMax; i++)
        {
            tValues.Add(i);
        }
        if (mTotal > tValues.Count) mTotal = tValues.Count;

        int[] tArray = new int[Mathf.Max(mTotal, 0)];
        for (int i = 0; i < tArray.Length; i++)
        {
            int tId;
            if (mSeed == null)
            {
                tId = UnityEngine.Random.Range(0, tValues.Count);
            }
            else
            {
                tId = (int)(RandomXXHashGetCode(mSeed + " " + i) % (uint)tValues.Count);
            }
            tArray[i] = tValues[tId];
            tValues.RemoveAt(tId);
        }
        return tArray;
    }

    /// <summary>
    /// A random value of 0..max other than mNow.
    /// </summary>
    public static int RandomGetDifferentInt(int mNow, int mMax)
    {
        if (mNow < 0 || mNow > mMax) return UnityEngine.Random.Range(0, mMax + 1);
        if (mMax < 1) return 0;
        int tValue = UnityEngine.Random.Range(0, mMax);
        return tValue >= mNow ? tValue + 1 : tValue;
    }

    public static int AdIsDisable()
    {
        return PlayerPrefs.GetInt("AdIsDisable");
    }

    public static bool AdVideoReady()
    {
        return Ads.VideoReady();
    }

    /// <summary>
    /// Rewards a finished video: type 0 continues the game in MainScene (as btn 22, unpaid) or
    /// gives coinUnit() coins in LevelScene and StickScene; type 2 gives one hint.
    /// </summary>
    public static void AdShowVideo(int mType)
    {
        Ads.ShowVideo(mDone =>
        {
            if (!mDone) return;
            string mScene = SceneManager.GetActiveScene().name;
            if (mType == 0)
            {
                if (mScene == "MainScene" && PlayerController.instance) PlayerController.instance.GameRestart();
                else if (mScene == "LevelScene" && LevelSceneController.instance) LevelSceneController.instance.AddCoin(GlobalGameHelper.coinUnit());
                else if (mScene == "StickScene" && StickSceneController.instance) StickSceneController.instance.AddCoin(GlobalGameHelper.coinUnit());
            }
            else if (mType == 2 && PlayerController.instance)
            {
                PlayerController.instance.AddHint(1);
            }
        });
    }

    public static void AdShowBanner()
    {
        if (AdIsDisable() > 0) return;
        Ads.ShowBanner();
    }

    public static void AdHideBanner()
    {
        Ads.HideBanner();
    }

    public static void AdHideBannerTry()
    {
        if (Ads.bannerShown) Ads.HideBanner();
    }

    public static void PopMsgWithTitle(string mText, string mTitle)
    {
        MessageBox.Show(mTitle, mText);
    }
}
