/*
 * Exercises the platform features reached from the scenes: store prices and purchases, cloud
 * backup and restore, leaderboard scores, banner and video ads, sharing and links. The constructor
 * clears the store helper's statics so each test starts without a store. Tests drive scenes
 * through Do, finish games through EndGame, and capture printed platform calls with Printed.
 * Assertions read PlayerPrefs, the cloud store, the ad flags and the text the scene shows.
 */
using System;
using System.IO;
using System.Linq;
using PlatformServices;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The store, cloud save, leaderboard, ads, share and links, through the scenes the player builds.
/// </summary>
public class StoreTests : GameTest
{
    public StoreTests()
    {
        // The store helper's statics outlive Host.Reset: each test starts with no store.
        GlobalStoreHelper.instance = null;
        GlobalStoreHelper.initStatus = 0;
        GlobalStoreHelper.mController = null;
        GlobalStoreHelper.mAppleExtensions = null;
        GlobalStoreHelper.buyBtns.Clear();
        Ads.bannerShown = false;
    }

    static string Printed(Action mAct)
    {
        // Output is swapped only for the action, and finally restores it even when the action
        // throws.
        TextWriter mOld = Console.Out;
        StringWriter mOut = new StringWriter();
        Console.SetOut(mOut);
        try { mAct(); } finally { Console.SetOut(mOld); }
        return mOut.ToString();
    }

    /// <summary>
    /// First throws if no object has that name, which fails the test.
    /// </summary>
    static float Alpha(string mName) => Host.AllObjects().First(g => g.name == mName).GetComponent<Image>().color.a;

    // Starts a level of the current world and lets the board settle.
    void Play()
    {
        Do("tap Play", 3);
        Do("tap Tap");
    }

    void EndGame(int mType)
    {
        PlayerController mPlayer = PlayerController.instance;
        // gameOverType is set before the coroutine starts; 1 is passed for a won game and 0 for a
        // lost one in these tests.
        mPlayer.gameOverType = mType;
        mPlayer.StartCoroutine(mPlayer.GameOver());
        Host.Run(2);
    }

    [Fact]
    public void StoreShowsPricesAndAnswersUnpaid()
    {
        // Opened first, StoreScene starts the store itself.
        Do("scene StoreScene");
        string mShow = Do("show");
        // Prices come back once the store has started in this scene.
        Assert.Contains("[NoAds \"No Ads\" \"$1.99\"]", mShow);
        Assert.Contains("[Coins100 \"100 Coins\" \"$0.99\"]", mShow);
        Assert.Contains("[Coins1000 \"1000 Coins\" \"$4.99\"]", mShow);
        Assert.Contains("[Hints \"5 Hints\" \"$0.99\"]", mShow);
        // Each product answers unpaid and restore answers: the pulse has stopped (it would be halfway faded).
        foreach (string mBtn in new[] { "NoAds", "Coins100", "Coins1000", "Hints", "Restore" })
        {
            Do("tap " + mBtn, 0.3f);
            Assert.Equal(1f, Alpha(mBtn));
        }
        Assert.Equal(0, GlobalHelper.GetCoins());
        Assert.Equal(0, PlayerPrefs.GetInt("HintTotal"));
        Assert.Equal(0, GlobalHelper.AdIsDisable());

        // With ads already disabled in prefs, the No Ads button shows Done and is turned off.
        PlayerPrefs.SetInt("AdIsDisable", 1);
        Do("scene StoreScene");
        Assert.Contains("[NoAds \"No Ads\" \"Done\" off]", Do("show"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PaidProductsGrantWhatTheySell()
    {
        Do("scene MainScene");
        Do("scene StoreScene");
        // Each paid tap is armed on its own, so only the next purchase succeeds.
        StoreStandIn.PayNextPurchaseForTest();
        Do("tap Coins100");
        // Starting from 0 coins, the 100-coin pack shows 0100.
        Assert.Contains("CoinText: 0100", Do("show"));
        StoreStandIn.PayNextPurchaseForTest();
        Do("tap Hints");
        Assert.Equal(GlobalStoreHelper.hintsBuyedTotal, PlayerPrefs.GetInt("HintTotal"));
        StoreStandIn.PayNextPurchaseForTest();
        Do("tap NoAds", 0.3f);
        Assert.Contains("[NoAds \"No Ads\" \"Done\" off]", Do("show"));
        Assert.Equal(1f, Alpha("NoAds"));

        // No banner any more, even for a player who has played enough to see one.
        PlayerPrefs.SetInt("PlayTimes", 20);
        Do("scene MainScene");
        Play();
        Assert.False(Ads.bannerShown);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void CloudBackupRestoresOnASecondDevice()
    {
        void Progress(string mSticks, params int[] mLevelMax)
        {
            PlayerPrefs.SetString("StickUnlocked", mSticks);
            // Five worlds give WorldMax 4.
            PlayerPrefs.SetInt("WorldMax", mLevelMax.Length - 1);
            for (int i = 0; i < mLevelMax.Length; i++) GlobalHelper.LevelDataSet(i, 1, mLevelMax[i], 0);
        }

        // The cloud then holds the level maxima as "10,1,5,2,1,".
        Progress(",0,3,", 10, 1, 5, 2, 1);
        Do("scene StoreScene");
        Do("tap CloudBackup");
        Assert.Equal(",0,3,", Cloud.GetString("StickUnlocked"));
        Assert.Equal("4", Cloud.GetString("WorldMax"));
        Assert.Equal("10,1,5,2,1,", Cloud.GetString("WorldLevelData"));

        // A second device: its own data folder, the same cloud.
        PlayerShell.Setup(Path.Combine(root, "data2"), cloudPath, "127.0.0.1:1");
        Progress(",0,7,", 3, 8, 9);
        Do("scene StoreScene");
        Do("tap CloudRestore");
        Assert.Contains("[CloudRestore \"Done\"]", Do("show"));
        // Restore merges instead of overwriting: the sticks become the union, ",0,7,3,", and each
        // world keeps the higher max, [10,1,5,2,1] against [3,8,9] giving [10,8,9,2,1].
        Assert.Equal(",0,7,3,", PlayerPrefs.GetString("StickUnlocked"));
        Assert.Equal(4, PlayerPrefs.GetInt("WorldMax"));
        Assert.Equal(new[] { 10, 8, 9, 2, 1 }, Enumerable.Range(0, 5).Select(w => GlobalHelper.LevelDataRead(w)[1]));
        // TotalLevel is rebuilt from the merged maxima as the sum of each max minus one: 9+7+8+1+0
        // = 25.
        Assert.Equal(9 + 7 + 8 + 1 + 0, PlayerPrefs.GetInt("TotalLevel"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WonLevelSubmitsScoresAndBacksUpEndlessLevels()
    {
        PlayerPrefs.SetInt("World", 121);
        // World 121 starts with a max of 3, so the win raises it to 4 and TotalLevel goes from 7
        // to 8.
        GlobalHelper.LevelDataSet(121, 3, 3, 0);
        PlayerPrefs.SetInt("TotalLevel", 7);
        Cloud.SetString("WorldUnlockedLevel", "5,1,0,0,0,0,");
        Do("scene MainScene");
        Play();
        EndGame(1);

        Assert.Equal(8, PlayerPrefs.GetInt("TotalLevel"));
        // Type 4: worlds 120-125, the higher of device and cloud for each.
        Assert.Equal("5,4,1,1,1,1,", Cloud.GetString("WorldUnlockedLevel"));
        // The cloud's 5 for world 120 is written back to the device as well.
        Assert.Equal(5, GlobalHelper.LevelDataRead(120)[1]);
        Do("tap Menu");
        // The leaderboard prints the submitted scores, which Printed captures.
        string mBoard = Printed(() => Do("tap Leaderboard"));
        Assert.Contains("fp4.1: 3", mBoard);
        Assert.Contains("fp4.2: 8", mBoard);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void BannersFollowTheGameAndVideosGiveTheirRewards()
    {
        // Enough plays plus the package flag make the banner show in play.
        PlayerPrefs.SetInt("PlayTimes", 20);
        PlayerPrefs.SetInt("PromoEndlessPackage", 1);
        Do("scene MainScene");
        Play();
        Assert.True(Ads.bannerShown);

        // A lost game with a continue earned offers the video continue (21).
        ScoreManager.instance.AddScore(10);
        EndGame(0);
        Do("tap ContinueVideo");
        // After the video continue the game runs again and the banner is hidden.
        Assert.Equal(3, MainController.instance.gameIsRunning);
        Assert.False(Ads.bannerShown);

        // Out of hints: the hint panel's video (52) gives one.
        Do("tap Tap");
        Do("tap Hint");
        Do("tap HintVideo");
        Assert.Equal(1, PlayerPrefs.GetInt("HintTotal"));

        // Too few coins to unlock a world or buy a character: the video (10) gives coinUnit coins.
        Do("scene LevelScene");
        Do("tap 30");
        Do("tap VideoBtn");
        // Starting from 0 coins, each video here adds 15: 15 after the first and 30 after the
        // second.
        Assert.Contains("CoinText: 0015", Do("show"));
        Do("scene StickScene");
        Do("drag 600", 1);
        Do("tap BigBtn");
        Do("tap VideoBtn");
        Assert.Contains("CoinText: 0030", Do("show"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ShareSavesAScreenshotAndLinksPrintTheirAddress()
    {
        Do("scene MainScene");
        string mOut = Printed(() =>
        {
            Do("tap Rate");
            Play();
            EndGame(0);
            Do("tap Share");
        });
        // Sharing saves a screenshot into the data folder.
        Assert.True(File.Exists(Path.Combine(dataPath, "ScreenShot.png")));
        Assert.Contains("[share] " + GlobalGameHelper.MarketUrl(), mOut);
        Assert.Contains("[open url] " + GlobalGameHelper.MarketUrl(), mOut);

        Do("scene IntroScene");
        mOut = Printed(() =>
        {
            Do("tap Website");
            Do("tap SoundCredits");
            Do("tap Rate");
        });
        // The three links print in the order they were tapped.
        Assert.Equal(new[] { "http://selrelia.com", "http://www.soundimage.org", GlobalGameHelper.MarketUrl() },
            mOut.Split('\n', StringSplitOptions.RemoveEmptyEntries).Where(l => l.StartsWith("[open url] ")).Select(l => l.Substring(11).Trim()));
        Assert.Empty(Host.errors);
    }
}
