/*
 * Drives the game's 1v1 online mode end to end against a real game server on a loopback port, or
 * against a port with nothing listening. The player under test runs in this process and is driven
 * through taps, swipes and frame steps. The other side is a raw TcpClient whose incoming lines a
 * background thread queues. Each test calls Open, then Connect when it needs the raw side, and
 * then alternates raw protocol lines with UI actions, waiting on wall-clock-bounded frame loops.
 * Dispose tears everything down in a fixed order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// 1v1 online play: the test player runs in this process, the other side is a raw
/// TcpClient speaking the game server's line protocol.
/// </summary>
public class OnlineTests : GameTest
{
    /// <summary>
    /// Captures everything the game prints, so tests can look for share, not-found and no-server
    /// messages; Open installs it and Dispose puts consoleWas back.
    /// </summary>
    readonly StringWriter console = new StringWriter();
    readonly TextWriter consoleWas = Console.Out;
    /// <summary>
    /// Filled by the reader thread and drained by Expect on the test thread, so it must be a
    /// thread-safe queue.
    /// </summary>
    readonly ConcurrentQueue<string> rawLines = new ConcurrentQueue<string>();
    TcpClient raw;
    StreamWriter rawOut;
    int port, rawId;

    static LuckyP2PNet Net => LuckyP2PNet.instance;
    static PlayerController Player => PlayerController.instance;
    static int Page => MainController.instance.gamePageId;

    void Open(bool mWithServer = true)
    {
        // gameStatus is static, so it is zeroed here; BoardReady then waits for this match's own 1
        // and not one left from an earlier test.
        PlayerP2PNet.gameStatus = 0;
        // Port 0 lets the server take any free port and report it back.
        if (mWithServer) port = GameServerHost.Start(0);
        else
        {
            var mFree = new TcpListener(IPAddress.Loopback, 0);
            mFree.Start();
            port = ((IPEndPoint)mFree.LocalEndpoint).Port;
            mFree.Stop();
        }
        // Runs before the scene starts, so the player uses this server address.
        PlayerShell.Setup(dataPath, cloudPath, "127.0.0.1:" + port);
        Console.SetOut(console);
        Start("MainScene");
        Tap("OneVsOne");
    }

    void Connect()
    {
        raw = new TcpClient("127.0.0.1", port);
        rawOut = new StreamWriter(raw.GetStream()) { AutoFlush = true, NewLine = "\n" };
        var mReader = new StreamReader(raw.GetStream());
        // ReadLine blocks, so reading happens off the test thread while the test keeps stepping
        // frames; as a background thread it never keeps the process alive.
        new Thread(() =>
        {
            // Closing the socket in Dispose ends the read with an exception or null; either way
            // the thread just stops.
            try { string l; while ((l = mReader.ReadLine()) != null) rawLines.Enqueue(l); } catch (Exception) { }
        }) { IsBackground = true }.Start();
        // The server's first line is "ID <n>"; Substring(3) drops "ID ", so "ID 7" gives 7.
        rawId = int.Parse(Expect("ID").Substring(3));
    }

    // Frames run until the condition holds; network answers come in real time, so the bound is wall-clock.
    static bool StepUntil(Func<bool> mCond, double mSeconds = 10)
    {
        var mClock = Stopwatch.StartNew();
        while (!mCond())
        {
            if (mClock.Elapsed.TotalSeconds > mSeconds) return false;
            Host.Step();
        }
        return true;
    }

    // The next line the raw client receives that starts with the word(s) given (other lines are skipped).
    string Expect(string mStart)
    {
        string mLine = null;
        Assert.True(StepUntil(() =>
        {
            while (mLine == null && rawLines.TryDequeue(out string l)) if (l == mStart || l.StartsWith(mStart + " ")) mLine = l;
            return mLine != null;
        }), "the raw client never got " + mStart);
        return mLine;
    }

    void Tap(string mName)
    {
        // One frame first, so whatever the previous action built is on screen before the tap; a
        // non-empty reply from Do fails the test.
        Host.Step();
        Assert.Equal(string.Empty, Do("tap " + mName));
    }

    void Until(Func<bool> mCond, string mWhat) => Assert.True(StepUntil(mCond), mWhat);

    /// <summary>
    /// Reads the player's private hint list by reflection and copies it, so later changes to the
    /// player's list cannot disturb a foreach over it.
    /// </summary>
    static List<int> HintSteps() => new List<int>((List<int>)typeof(PlayerController).GetField("rollHintStep", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Player));

    void BoardReady() => Until(() => PlayerP2PNet.gameStatus == 1 && Player.rollingStatus == 0, "the match board never got ready");

    [Fact]
    public void PublicMatchSameSeedFirstToMatchWinsThenPlayFindsANewMatch()
    {
        // A saved single-player game on world 0 level 1, the level a match plays: the match neither resumes nor touches it.
        foreach (string mKey in new[] { "World", "PlayTimes", "PromoEndlessPackage" }) PlayerPrefs.SetInt(mKey, mKey == "World" ? 0 : 1);
        Start("MainScene");
        Do("tap Play");
        Until(() => Player.rollingStatus == 0 && MainController.instance.gameIsRunning > 0, "the level never got ready");
        // One hint swipe makes the level write its save file, which the test checks is unchanged
        // after two matches.
        Do("swipe " + new[] { "up", "right", "down", "left" }[HintSteps()[0]], 0.5f);
        PlayerPrefs.Save();
        string mSave = Path.Combine(dataPath, "LevelWorld_0.txt"), mSaved = File.ReadAllText(mSave);
        Assert.True(mSaved.Length > 50);
        Open();
        Connect();
        // The raw client queues for a match before the player taps Public, so the server can pair
        // the two.
        rawOut.WriteLine("FIND");
        Tap("Public");
        Assert.Equal(10, Page);
        // "START <seed>": Substring(6) drops "START ", and the player's seed must equal the raw
        // client's.
        string mSeed = Expect("START").Substring(6);
        BoardReady();
        Assert.Equal(mSeed, Player.levelSeeds);

        // Index 0 to 3 of each hint step maps to up, right, down or left; the loop stops once the
        // game is no longer running.
        foreach (int mStep in HintSteps())
        {
            if (MainController.instance.gameIsRunning < 1) break;
            Do("swipe " + new[] { "up", "right", "down", "left" }[mStep], 0);
            Until(() => Player.rollingStatus == 0, "a roll never ended");
        }
        Expect("MSG " + Net.clientSelf.clientId + " -20");
        Assert.Equal(1, PlayerP2PNet.instance.gameOverType);
        Assert.Contains("last sound: " + SoundManager.instance.gameOverSuccess.name, PlayerShell.Show());

        Until(() => Page == 1, "no game over page");
        Tap("Next");
        Expect("ROOM");   // the raw client is left alone in the old room: the player looks again
        rawOut.WriteLine("FIND");
        // A new pairing deals a new seed.
        Assert.NotEqual(mSeed, Expect("START").Substring(6));
        BoardReady();
        Assert.Equal(mSaved, File.ReadAllText(mSave));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PrivateRoomSharesItsIdShowsBothNamesStartsAndRematchesInTheSameRoom()
    {
        Open();
        Connect();
        Tap("Private");
        Tap("CreateRoom");
        Until(() => Net.gameRoomId != string.Empty, "no room id");
        string mRoom = Net.gameRoomId;
        Assert.Contains("RoomIdText: Room " + mRoom, PlayerShell.Show());
        Tap("ShareRoom");
        Assert.Contains("[share] Join my 1v1 room: " + mRoom, console.ToString());

        rawOut.WriteLine("JOIN " + mRoom);
        // The ROOM line lists the room id, then the creator's client id, then the guest's.
        Assert.Equal($"ROOM {mRoom} {Net.clientSelf.clientId} {rawId}", Expect("ROOM"));
        Until(() => Net.clientInfos.Count == 1, "the guest never showed");
        // D2 pads the guest number to two digits, so id 3 shows as "#Guest 03".
        Assert.Equal($"#Guest {rawId:D2}", Net.clientInfos[0].getUserName());
        Assert.Contains($"RoomPlayers: {Net.clientSelf.getUserName()} (you) / #Guest {rawId:D2}", PlayerShell.Show());

        // Two rounds show that a rematch after game over stays in the same room with the same
        // guest.
        for (int i = 0; i < 2; i++)
        {
            Tap("StartMatch");
            string mSeed = Expect("START").Substring(6);
            BoardReady();
            Assert.Equal(mSeed, Player.levelSeeds);
            rawOut.WriteLine("SEND -1 -20");   // the guest wins: the host's match ends lost
            Until(() => Page == 1, "no game over page");
            Assert.Equal(0, PlayerP2PNet.instance.gameOverType);
            Tap("Next");
            Assert.Equal(10, Page);
            Assert.Equal(mRoom, Net.gameRoomId);
            Assert.Single(Net.clientInfos);
        }
        Tap("Leave");   // the host leaves with the guest in the room
        Assert.Equal(8, Page);
        // After the host leaves, the room line lists only the guest.
        Assert.Equal($"ROOM {mRoom} {rawId}", Expect("ROOM"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void GuestLeavesTheHostsRoomThenAWrongRoomIdIsNotFound()
    {
        Open();
        Connect();
        rawOut.WriteLine("CREATE");
        // The room id is the second word of "ROOM <id> <members>".
        string mRoom = Expect("ROOM").Split(' ')[1];
        Tap("Private");
        Do("type RoomId " + mRoom);
        Tap("JoinRoom");
        Until(() => Page == 10 && Net.clientInfos.Count == 1, "the guest never got into the room");
        // Here the raw client created the room, so its id comes first.
        Assert.Equal($"ROOM {mRoom} {rawId} {Net.clientSelf.clientId}", Expect("ROOM"));

        Tap("Leave");
        Assert.Equal(8, Page);
        Assert.Equal($"ROOM {mRoom} {rawId}", Expect("ROOM"));

        Tap("Private");
        // An id that no room on this server has, so the join must fail with a not-found message on
        // page 9.
        Do("type RoomId 000000");
        Tap("JoinRoom");
        Until(() => console.ToString().Contains("Room 000000 was not found."), "no not-found message");
        Assert.Equal(9, Page);
        Tap("Back9");
        Assert.Equal(8, Page);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WithoutAServerPublicSaysNoServerAnswersAndTheMenuStaysUsable()
    {
        // Open(false) points the player at a port with nothing listening.
        Open(false);
        Tap("Public");
        Until(() => console.ToString().Contains("No game server answers at 127.0.0.1:" + port), "no message about the missing server");
        Until(() => Page == 8, "not back on the 1v1 menu");
        Tap("Menu8");
        Assert.Equal(0, Page);
        // The single-player game must still start after the failed online attempt, with gameMode
        // 0.
        Tap("Play");
        Assert.Equal(0, Player.gameMode);
        Assert.True(MainController.instance.gameIsRunning > 0);
        Assert.Empty(Host.errors);
    }

    public override void Dispose()
    {
        // raw is null when a test never connected; closing it first ends the reader thread before
        // the server stops.
        raw?.Close();
        base.Dispose();
        GameServerHost.Stop();
        Console.SetOut(consoleWas);
    }
}
