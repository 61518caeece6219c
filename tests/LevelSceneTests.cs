/*
 * Plays LevelScene through the GameTest commands. Open stores world progress and coins before
 * Start loads the scene. Do then sends taps and drags and returns the text dump, which tests
 * search with Contains, Count and B. The local y of the first panel's scroll panel tells which
 * page of worlds is in view. PlayerPrefs and the cloud folder show what a purchase saved.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelSceneTests : GameTest
{
    // The shown button whose "Text" reads mLabel.
    static Button B(string mLabel) => Host.AllObjects().Where(o => o.activeInHierarchy)
        .Select(o => o.GetComponent<Button>()).First(b => b != null && b.transform.Find("Text")?.GetComponent<Text>().text == mLabel);

    /// <summary>
    /// Regex.Escape makes brackets and quotes in mPart match literally. For example, " off]" counts
    /// every button shown as off.
    /// </summary>
    static int Count(string mShow, string mPart) => Regex.Matches(mShow, Regex.Escape(mPart)).Count;

    float ScrollY(int i = 0) => LevelSceneController.instance.panelMaker[i].scrollPanel.transform.localPosition.y;

    /// <summary>
    /// Everything is set before Start, because the scene reads it while loading. The one Host.Step
    /// lets the scene's objects run before a test looks at them.
    /// </summary>
    void Open(int mWorldMax, int mWorld, int mCoins)
    {
        PlayerPrefs.SetInt("HelpLevelUsed", 1);
        PlayerPrefs.SetInt("WorldMax", mWorldMax);
        PlayerPrefs.SetInt("World", mWorld);
        GlobalHelper.AddCoins(mCoins);
        Start("LevelScene");
        Host.Step();
    }

    [Fact]
    public void WorldsOpenOnStoredWorldAndIgnoreTapsWhilePagesMove()
    {
        // Stored world 9 is on the second page, so the view opens scrolled to 1536, not 0.
        Open(9, 9, 1000);
        Assert.Equal(1536, ScrollY());
        string mShow = Do("show");
        Assert.Contains("[WorldBtn (Clone) \"09\"]", mShow);
        // World 10 is the next to buy, at worldGetPrice(10), which is capped at 200.
        Assert.Contains("[WorldBtn (Clone) \"10\" \"200\"]", mShow);
        Assert.Equal(5, Count(mShow, " off]"));
        Assert.True(B("09").image.color == new Color(0, 0, 0, 0.3f));
        // Passing 0 lets no game time pass, so the page is still moving when the tap arrives. That
        // tap must do nothing: coins stay at 1000 and WorldMax stays at 9.
        Do("drag -600", 0);
        Assert.True(LevelSceneController.instance.panelMaker[0].mouseMoveSpeedNow > 0);
        Assert.Equal(string.Empty, Do("tap 200", 0));
        // One second lets the page settle back on the first page, at y 0, where world 00 shows.
        Host.Run(1);
        Assert.Equal(1000, GlobalHelper.GetCoins());
        Assert.Equal(9, PlayerPrefs.GetInt("WorldMax"));
        Assert.Equal(0, ScrollY());
        Assert.Contains("[WorldBtn (Clone) \"00\"]", Do("show"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void UnlockNeedsCoinsOffersVideoThenPaysAndKeepsView()
    {
        Open(7, 7, 190);   // worlds 00-07 fill the first page: the one for sale is on the next
        Do("drag 600", 1);
        // 190 coins is short of the 200 price, so a message shows and WorldMax stays 7.
        Do("tap 200");
        Assert.Contains("MsgText: Not enough coins", Do("show"));
        Assert.Equal(7, PlayerPrefs.GetInt("WorldMax"));
        Assert.True(B("Watch a video for coins").enabled);
        // The video adds 15 coins (190 to 205) and then disables its own button.
        Do("tap VideoBtn");
        Assert.False(B("Watch a video for coins").enabled);
        Assert.Equal(205, GlobalHelper.GetCoins());
        Do("tap Close");
        // With 205 coins the same tap now buys world 8: 205 - 200 = 5. The buy stores both
        // WorldMax and World, keeps the view on the page at 1536, and writes WorldMax to the cloud
        // folder as well.
        Do("tap 200");
        Assert.Equal(5, GlobalHelper.GetCoins());
        Assert.Equal(8, PlayerPrefs.GetInt("WorldMax"));
        Assert.Equal(8, PlayerPrefs.GetInt("World"));
        Assert.Equal(1536, ScrollY());
        string mShow = Do("show");
        Assert.Contains("CoinText: 0005", mShow);
        Assert.Contains("[WorldBtn (Clone) \"08\"]", mShow);
        Assert.Contains("[WorldBtn (Clone) \"09\" \"200\"]", mShow);
        Assert.Equal("8", File.ReadAllText(Path.Combine(cloudPath, "WorldMax.txt")));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void EndlessPackUnlocksIntoWorldUnlockedWithBackupAndGoesBack()
    {
        Open(3, 0, 1500);
        // The endless list shows world 120 open and five endless worlds priced at 1000.
        string mShow = Do("tap EndlessPack") + Do("show");
        Assert.Contains("Info: Endless Pack", mShow);
        Assert.Contains("[WorldBtn (Clone) \"120.3\"]", mShow);
        Assert.Equal(5, Count(mShow, "\"1000\"]"));
        // The buy shows nothing, takes 1000 of 1500 coins, and leaves the unlocked list
        // ",120,121," in both PlayerPrefs and its cloud copy.
        Assert.Equal(string.Empty, Do("tap 1000"));
        Assert.Equal(500, GlobalHelper.GetCoins());
        Assert.Equal(",120,121,", PlayerPrefs.GetString("WorldUnlocked"));
        Assert.Equal(",120,121,", File.ReadAllText(Path.Combine(cloudPath, "WorldUnlocked.txt")));
        Assert.Contains("[WorldBtn (Clone) \"121.4\"]", Do("show"));
        // Worlds goes back to the normal list, with world 04 priced 4 × 30 = 120.
        mShow = Do("tap Worlds") + Do("show");
        Assert.DoesNotContain("Info:", mShow);
        Assert.Contains("[WorldBtn (Clone) \"03\"]", mShow);
        Assert.Contains("[WorldBtn (Clone) \"04\" \"120\"]", mShow);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void LevelsShowInFourColumnsAndATapOpensMainSceneOnIt()
    {
        // Gives world 2 the values 5 and 7, which LevelDataRead returns as the first two entries.
        // The tap on 7 later turns them into 7, 7.
        GlobalHelper.LevelDataSet(2, 5, 7, 0);
        Open(3, 0, 0);
        Do("tap 02");
        string mShow = Do("show");
        Assert.Contains("LevelText: 02-005", mShow);
        Assert.Contains("[LevelBtn (Clone) \"7\"]", mShow);
        // Levels up to 7 are live and 13 more are shown off.
        Assert.Equal(13, Count(mShow, "[LevelBtn (Clone) off]"));
        Vector3[] mPos = Enumerable.Range(1, 5).Select(i => B(i.ToString()).transform.localPosition).ToArray();
        // Buttons 1 to 4 share one row, left to right, and 5 starts the row below under 1. That
        // makes four columns.
        for (int i = 1; i < 4; i++) Assert.True(mPos[i].x > mPos[i - 1].x && mPos[i].y == mPos[0].y);
        Assert.True(mPos[4].x == mPos[0].x && mPos[4].y < mPos[0].y);
        // Only the button of the current level, 5, takes currentItemColor.
        Assert.True(B("5").image.color == LevelSceneController.instance.currentItemColor);
        Assert.False(B("4").image.color == LevelSceneController.instance.currentItemColor);
        Do("tap 7");
        Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { 7, 7, 0 }, GlobalHelper.LevelDataRead(2));
        Do("tap Play");
        Assert.Contains("LevelText: 02-07", Do("show"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WorldPriceGrowsBy30CapsAt200AndEndlessCosts1000()
    {
        // Price grows by 30 a world (5 × 30 = 150) until 7 × 30 = 210 is capped at 200. Worlds up
        // to 120 cost 200, and from 121 the price is 1000.
        Assert.Equal(new[] { 30, 150, 180, 200, 200, 200, 1000, 1000 },
            new[] { 1, 5, 6, 7, 119, 120, 121, 125 }.Select(LevelSceneController.worldGetPrice));
    }
}
