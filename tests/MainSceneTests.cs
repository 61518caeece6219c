/*
 * Drives MainScene as a player would. Restart resets Host and points PlayerShell back at the same
 * data and cloud folders, so saved state is read again. Play taps a button and waits in Ready
 * until the board takes swipes, and Swipe, Board and Show go through the shell's swipe and show
 * commands. Hints reads the controller's private hint steps by reflection. Piece builds bare
 * BlockManager objects that Host.Collide sets against each other to score or to lose.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Playing a level, resuming it, hints and help, continuing after a loss and sound, each played through
// the MainScene the player builds, then a few rules they rest on.
public class MainSceneTests : GameTest
{
    /// <summary>
    /// The array is indexed by way 0 to 3. Swipe takes mWay % 4, so a hinted way plus 1, 2 or 3
    /// wraps to each of the other three.
    /// </summary>
    static readonly string[] ways = { "up", "right", "down", "left" };
    static PlayerController P => PlayerController.instance;
    static MainController M => MainController.instance;

    static void Prefs(params (string, int)[] mInts)
    {
        foreach (var (mKey, mValue) in mInts) PlayerPrefs.SetInt(mKey, mValue);
        // Saves at once, so the values are written out and not only held in memory when a scene or
        // a Restart reads them.
        PlayerPrefs.Save();
    }

    void Restart()
    {
        Host.Reset();
        PlayerShell.Setup(dataPath, cloudPath, "127.0.0.1:1");
        Start("MainScene");
    }

    // Runs game time until the level is drawn and takes swipes.
    static void Ready()
    {
        // Polls in 0.1 s steps, at most 100 times (10 s of game time). A level that never settles
        // then fails on this assert, not on a later check.
        for (int i = 0; i < 100 && P.rollingStatus != 0; i++) Host.Run(0.1f);
        Assert.Equal(0, P.rollingStatus);
    }

    void Play(string mButton = "Play")
    {
        Do("tap " + mButton);
        Ready();
    }

    static string Show() => PlayerShell.Exec("show");
    void Swipe(int mWay) => Do("swipe " + ways[mWay % 4], 0.5f);

    /// <summary>
    /// Copies the private list, so a swipe that changes the controller's list cannot break the loop
    /// that walks the copy.
    /// </summary>
    static List<int> Hints() => new List<int>((List<int>)typeof(PlayerController).GetField("rollHintStep", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(P));

    // The board lines of `show`: top edge, then each row and the walls under it.
    static string[] Board()
    {
        string mShow = Show();
        // With the top edge first, 13 lines hold six rows, each followed by its wall line, the
        // last being the bottom edge.
        return mShow.Substring(mShow.IndexOf("board:")).Split('\n').Skip(1).Take(13).ToArray();
    }

    static GameObject Piece(int mType)
    {
        // A type is all the collision code is given here. LoseWithAContinue uses type 2 as the
        // ball, type 1 as the scoring hit and type 3 as the losing hit.
        var mPiece = new GameObject("Piece" + mType).AddComponent<BlockManager>();
        mPiece.itemType = mType;
        return mPiece.gameObject;
    }

    [Fact]
    public void PlayWinsALevelAndStartsTheNext()
    {
        Start("MainScene");
        Play();
        string[] mBoard = Board();
        // Each die shows a digit, so two digits mean the one pair of world 120 (120 - 119 = 1).
        Assert.Equal(2, mBoard.Sum(l => Regex.Matches(l, @"\d").Count));
        // Inner lines only: on a row line, the bars minus the two outer edges, and on a wall line,
        // its --- segments. Together they must make 12 walls.
        Assert.Equal(12, mBoard.Skip(1).Take(11).Sum(l => l.Contains("|") ? l.Count(c => c == '|') - 2 : Regex.Matches(l, "---").Count));

        // The hint steps lead the dice from the start to matched faces.
        foreach (int mStep in Hints()) if (M.gameIsRunning > 0) Swipe(mStep);
        Host.Run(3f);
        Assert.Equal(-1, M.gameIsRunning);
        // After the win, world 120 reads 2 and 2. The win also adds one TotalLevel, a leaderboard
        // entry and 5 coins.
        Assert.Equal(new[] { 2, 2 }, GlobalHelper.LevelDataRead(120).Take(2));
        Assert.Equal(1, PlayerPrefs.GetInt("TotalLevel"));
        Assert.Contains("fp4.2: 1", PlatformServices.Leaderboard.Dump());
        Assert.Equal(5, GlobalHelper.GetCoins());
        Assert.Contains("GameOverTitle", Show());

        Play("Next");
        Assert.Equal("120-02", P.levelTxt.text);
        Assert.False(P.helpIsShowing);
        Assert.Empty(Host.errors);
    }

    // Endless worlds hold world - 119 pairs: these levels once threw while placing the pairs (127-02)
    // or lost a die that the scramble or the level search never moved (126-24, 125-42).
    [Theory]
    [InlineData(127, 2)]
    [InlineData(126, 24)]
    [InlineData(125, 42)]
    public void LevelsWithManyPairsDrawEveryDie(int mWorld, int mLevel)
    {
        Prefs(("World", mWorld), ("PlayTimes", 5), ("PromoEndlessPackage", 1));
        GlobalHelper.LevelDataSet(mWorld, mLevel, mLevel, 0);
        Start("MainScene");
        Play();
        Assert.Equal(string.Format("{0}-{1:D2}", mWorld, mLevel), P.levelTxt.text);
        // For example, world 127 holds 127 - 119 = 8 pairs, which gives 16 digits on the board.
        Assert.Equal(2 * (mWorld - 119), Board().Sum(l => Regex.Matches(l, @"\d").Count));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ResumeAfterRestartButNotFromAnEditedSave()
    {
        Prefs(("World", 120), ("PlayTimes", 1));
        GlobalHelper.LevelDataSet(120, 2, 2, 0);
        Start("MainScene");
        Play();
        string[] mFresh = Board();
        Swipe(Hints()[0]);
        string[] mMoved = Board();
        Assert.NotEqual(mFresh, mMoved);

        // After the restart the moved board comes back from the save, not the fresh one.
        Restart();
        Play();
        Assert.Equal(mMoved, Board());

        string mSave = Path.Combine(dataPath, "LevelWorld_120.txt");
        string[] mLines = File.ReadAllText(mSave).Split('\n'), mDice = mLines[3].Split(',');
        // Replaces field 1 with the largest number from 0 to 35 that equals neither field 1 nor
        // field 6. For example, if those are 35 and 34, it becomes 33. The edit is therefore
        // always a change.
        mDice[1] = Enumerable.Range(0, 36).Select(t => t + "").Last(t => t != mDice[1] && t != mDice[6]);
        mLines[3] = string.Join(",", mDice);
        File.WriteAllText(mSave, string.Join("\n", mLines));
        Restart();
        Play();
        // An edited save is not resumed: the level starts again from its fresh board.
        Assert.Equal(mFresh, Board());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void HelpTakesOnlyTheHintedWayAndHintsAreBoughtWithCoins()
    {
        Start("MainScene");
        Play();
        Assert.True(P.helpFinger.gameObject.activeInHierarchy);
        int mWay = Hints()[0];
        string[] mBoard = Board();
        // mWay + 1 to mWay + 3 are the three other ways, and none of them moves the board while
        // help shows.
        for (int i = 1; i < 4; i++) Swipe(mWay + i);
        Assert.Equal(mBoard, Board());
        Swipe(mWay);
        Assert.NotEqual(mBoard, Board());

        // Level 5 shows no help finger, so the hint is bought through the Hint bar.
        GlobalHelper.LevelDataSet(120, 5, 5, 0);
        Restart();
        Play();
        Assert.False(P.helpFinger.gameObject.activeInHierarchy);
        Do("tap Hint");
        Assert.Equal(M.gameBarDisableColor, P.hintCoinBar.color);
        // Without coins, buying changes nothing and HintTotal stays 0.
        Do("tap HintBuy");
        Assert.Equal(0, PlayerPrefs.GetInt("HintTotal"));
        GlobalHelper.AddCoins(PlayerController.hintPrice + 5);
        Do("tap Hint");
        Do("tap Hint");
        Assert.Equal(M.gameBarEnableColors[1], P.hintCoinBar.color);
        Do("tap HintBuy");
        // Buying costs hintPrice, so of hintPrice + 5 coins 5 remain. After that the bar shows the
        // disabled color again.
        Assert.Equal((1, 5), (PlayerPrefs.GetInt("HintTotal"), GlobalHelper.GetCoins()));
        Assert.Equal(M.gameBarDisableColor, P.hintCoinBar.color);

        Do("tap Hint");
        Do("tap Hint");
        Ready();
        // Using the hint takes HintTotal from 1 back to 0 and turns help on with the finger.
        Assert.Equal(0, PlayerPrefs.GetInt("HintTotal"));
        Assert.True(P.helpIsShowing && P.helpFinger.gameObject.activeInHierarchy);
        Assert.Empty(Host.errors);
    }

    // Scores 10 with type 1 hits, then loses to a type 3 piece: a continue is earned.
    void LoseWithAContinue(string mPlay)
    {
        Play(mPlay);
        GameObject mBall = Piece(2), mStar = Piece(1);
        // Each ball-on-type-1 hit scores one, so ten hits make 10. After the type 3 hit, 1.1 s
        // leads to page 2.
        for (int i = 0; i < 10; i++) Host.Collide(mBall, mStar);
        Assert.Equal(10, ScoreManager.instance.Score);
        Host.Collide(mBall, Piece(3));
        Host.Run(1.1f);
        Assert.Equal(2, M.gamePageId);
    }

    [Fact]
    public void ALostGameOffersAContinueForCoinsOrEndsOnTheGameOverPage()
    {
        Prefs(("PlayTimes", 5), ("PromoEndlessPackage", 1));
        // The player holds exactly coinUnit coins, and ContinueCoins leaves 0. The game then waits
        // in state 3 until Tap sets it running (1).
        GlobalHelper.AddCoins(GlobalGameHelper.coinUnit());
        Start("MainScene");
        LoseWithAContinue("Play");
        Do("tap ContinueCoins");
        Assert.Equal((0, 3), (GlobalHelper.GetCoins(), M.gameIsRunning));
        Do("tap Tap");
        Assert.Equal(1, M.gameIsRunning);
        // A second loss in the same game goes to page 1, the game over page, within 2 s.
        Host.Collide(Piece(2), Piece(3));
        Host.Run(2f);
        Assert.Equal(1, M.gamePageId);

        LoseWithAContinue("Next");
        Do("tap ContinueNo");
        Assert.Equal(1, M.gamePageId);

        LoseWithAContinue("Next");
        // Leaving the continue offer untapped past gameContinueTime also ends on page 1. Another
        // hit there leaves the score at 10.
        Host.Run(M.gameContinueTime + 0.1f);
        Assert.Equal(1, M.gamePageId);
        Host.Collide(Piece(2), Piece(1));
        Assert.Equal(10, ScoreManager.instance.Score);
        Assert.Empty(Host.errors);
    }

    static void Sound(int mStatus, string mIcon)
    {
        Image mImage = Host.AllObjects().First(o => o.name == "Sound").transform.Find("Image").GetComponent<Image>();
        // Compares soundStatus with the file name after the last '/' of the Sound button's image
        // sprite.
        Assert.Equal((mStatus, "Btn_" + mIcon), (SoundManager.instance.soundStatus, mImage.sprite.name.Split('/').Last()));
    }

    [Fact]
    public void SoundButtonCyclesAndTheStateSurvivesARestart()
    {
        Start("MainScene");
        Sound(0, "SoundOn");
        // Taps cycle 0 (SoundOn), -1 (MusicOff), 1 (SoundOff), and back to 0, and -1 holds across
        // the Restart.
        Do("tap Sound");
        Sound(-1, "MusicOff");
        Restart();
        Sound(-1, "MusicOff");
        Do("tap Sound");
        Sound(1, "SoundOff");
        Do("tap Sound");
        Sound(0, "SoundOn");
        Assert.Contains("music: beginMusic", Show());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void EndlessOfferShowsAfterTwoPlaysUntilTaken()
    {
        // The offer is absent at PlayTimes 2 and shows from 3. EndlessClose hides it only for this
        // run. EndlessYes opens 120-03, and after that no restart shows it.
        Prefs(("PlayTimes", 2));
        Start("MainScene");
        Assert.DoesNotContain("EndlessYes", Show());
        Prefs(("PlayTimes", 3));
        Restart();
        Assert.Contains("EndlessYes", Show());
        Do("tap EndlessClose");
        Assert.DoesNotContain("EndlessYes", Show());
        Restart();
        Do("tap EndlessYes");
        Ready();
        Assert.Equal((120, 3, "120-03"), (PlayerController.world, PlayerController.level, P.levelTxt.text));
        Restart();
        Assert.DoesNotContain("EndlessYes", Show());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ANewOrContinuedGameWaitsForTheTapToRunAndPlayMusic()
    {
        Prefs(("PlayTimes", 5), ("PromoEndlessPackage", 1));
        Start("MainScene");
        SoundManager.instance.soundMusicType = 2;
        Play();
        // A new game waits in state 2 with no music until Tap sets state 1 and starts gameMusic. A
        // video continue does the same through state 3.
        Assert.Equal(2, M.gameIsRunning);
        Assert.DoesNotContain("music:", Show());
        Do("tap Tap");
        Assert.Equal(1, M.gameIsRunning);
        Assert.Contains("music: gameMusic", Show());

        ScoreManager.instance.AddScore(10);
        Host.Collide(Piece(2), Piece(3));
        Host.Run(1.1f);
        Assert.DoesNotContain("music:", Show());
        Do("tap ContinueVideo");
        Assert.Equal(3, M.gameIsRunning);
        Do("tap Tap");
        Assert.Equal(1, M.gameIsRunning);
        Assert.Contains("music: gameMusic", Show());
        Assert.Empty(Host.errors);
    }

    /// <summary>
    /// Counts objects carrying T. Each jump below must leave exactly one of each manager, however
    /// many scenes were loaded.
    /// </summary>
    static int Copies<T>() where T : Component => Host.AllObjects().Count(o => o.GetComponent<T>() != null);

    [Fact]
    public void JumpButtonsOpenScenesWithSingleCopiesAndPopupButtonsRemoveThemselves()
    {
        Start("MainScene");
        foreach (var (mTap, mScene) in new[] { ("Levels", "LevelScene"), ("Characters", "StickScene"), ("Credits", "IntroScene"), ("Store", "MainScene"), ("Shop", "StoreScene") })
        {
            Do("tap " + mTap);
            Assert.Contains("scene: " + mScene, Show());
            Assert.Equal((1, 1, 1), (Copies<BgStarManager>(), Copies<GlobalGameHelper>(), Copies<SoundManager>()));
            // The Store tap stays in MainScene, so only the other jumps need Back.
            if (mScene != "MainScene") Do("tap Back");
            Assert.Contains("scene: MainScene", Show());
        }

        // Notice removes its own popup and opens the language one, which LanguageClose removes in
        // turn.
        Do("tap Notice");
        Assert.DoesNotContain("[Notice", Show());
        Assert.Contains("[Lang0", Show());
        Do("tap LanguageClose");
        Assert.DoesNotContain("[Lang", Show());
        Play();
        Assert.Contains("board:", Show());
        Assert.Empty(Host.errors);
    }

    // As a new process would: another data folder first, so the static level-data cache is dropped.
    void ColdRestart()
    {
        // The other folder has no progress, so world 3 reads 1, 1, 0 there. This shows the cache
        // was dropped before the real folder is set again.
        PlayerShell.Setup(Path.Combine(root, "other"), cloudPath, "127.0.0.1:1");
        Assert.Equal(new[] { 1, 1, 0 }, GlobalHelper.LevelDataRead(3));
        PlayerShell.Setup(dataPath, cloudPath, "127.0.0.1:1");
    }

    [Fact]
    public void LevelDataWhoseHashDoesNotMatchReadsAsNoProgress()
    {
        GlobalHelper.LevelDataSet(120, 4, 7, 2);
        GlobalHelper.LevelDataSet(3, 9, 9, 0);
        ColdRestart();
        Assert.Equal(new[] { 4, 7, 2 }, GlobalHelper.LevelDataRead(120));
        // Changes the stored numbers of world 120 without changing its hash. After a cold restart,
        // every world reads as no progress, including world 3, which was not edited.
        PlayerPrefs.SetString("LevelData", PlayerPrefs.GetString("LevelData").Replace("120,4,7", "120,99,99"));
        PlayerPrefs.Save();
        ColdRestart();
        Assert.Equal(new[] { 1, 1, 0 }, GlobalHelper.LevelDataRead(120));
        Assert.Equal(new[] { 1, 1, 0 }, GlobalHelper.LevelDataRead(3));
        // A new write saves valid data again. It holds only world 3, so 120 stays at no progress.
        GlobalHelper.LevelDataSet(3, 2, 5, 0);
        ColdRestart();
        Assert.Equal(new[] { 2, 5, 0 }, GlobalHelper.LevelDataRead(3));
        Assert.Equal(new[] { 1, 1, 0 }, GlobalHelper.LevelDataRead(120));
    }

    [Fact]
    public void SeededPicksRepeatForTheSeedAndAreDistinctValuesInRange()
    {
        // Pins the hash of "abc" to a fixed value, so any change to the hash shows here.
        Assert.Equal(0x32D153FFu, GlobalHelper.RandomXXHashGetCode("abc"));
        int[] mPick = GlobalHelper.RandomGetArrayBySeed(0, 24, 12, "world: 0, level 7");
        Assert.Equal(mPick, GlobalHelper.RandomGetArrayBySeed(0, 24, 12, "world: 0, level 7"));
        Assert.NotEqual(mPick, GlobalHelper.RandomGetArrayBySeed(0, 24, 12, "world: 0, level 8"));
        Assert.Equal(12, mPick.Distinct().Count());
        Assert.All(mPick, v => Assert.InRange(v, 0, 24));
        // Asking for 5 values from 1 to 5 gives exactly 1 to 5, so both ends of the range can be
        // picked.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, GlobalHelper.RandomGetArrayBySeed(1, 5, 5, "x").OrderBy(v => v));
    }

    [Fact]
    public void CoinsAddUpShowAndPersist()
    {
        Start("MainScene");
        M.AddCoin(20);
        // 20 - 5 = 15 coins survive the restart and show padded to four digits.
        M.AddCoin(-5);
        Restart();
        Assert.Equal(15, GlobalHelper.GetCoins());
        Assert.Contains("CoinText: 0015", Show());
    }
}
