/*
 * Runs the game host. Each setting comes from a command-line flag, then an environment variable,
 * then a default. After the start scene loads, a background thread queues console lines while the
 * main loop steps the game at a fixed 1/60 s on a stopwatch and runs queued commands one at a time
 * between frames. Due frames always come first, so a late loop catches up before the next command
 * is taken. The loop ends on "quit", or when input has closed and no wait is pending.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// Host example: starts the game in a scene, runs frames in real time (60 a second) and reads typed commands.
/// </summary>
public static class Program
{
    static string Setting(string[] mArgs, string mName, string mEnv, string mDefault)
    {
        // For example, "--scene LevelScene" gives "LevelScene"; a flag given last, with no value
        // after it, falls through to the environment variable.
        int i = Array.IndexOf(mArgs, "--" + mName);
        if (i >= 0 && i + 1 < mArgs.Length) return mArgs[i + 1];
        return Environment.GetEnvironmentVariable(mEnv) ?? mDefault;
    }

    public static int Main(string[] mArgs)
    {
        // The screen is WIDTHxHEIGHT, so "1080x1920" splits into width 1080 and height 1920.
        string[] mScreen = Setting(mArgs, "screen", "GAME_SCREEN", "1080x1920").Split('x');
        PlayerShell.Setup(Path.GetFullPath(Setting(mArgs, "data", "GAME_DATA", "save")),
            Path.GetFullPath(Setting(mArgs, "cloud", "GAME_CLOUD", "cloud")),
            Setting(mArgs, "server", "GAME_SERVER", "127.0.0.1:7777"),
            int.Parse(mScreen[0]), int.Parse(mScreen[1]));
        string mScene = Setting(mArgs, "scene", "GAME_SCENE", "MainScene");
        if (!PlayerShell.scenes.ContainsKey(mScene))
        {
            Console.WriteLine("no scene named " + mScene);
            return 1;
        }
        Host.LoadScene(mScene);
        Console.WriteLine("started in " + mScene + "; commands: tap NAME, swipe up|down|left|right, drag DY, type NAME TEXT, scene NAME, wait SECONDS, show, quit");

        var mLines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string mLine;
            while ((mLine = Console.ReadLine()) != null) mLines.Add(mLine);
            // At end of input this marks the queue complete, which lets the loop below stop once
            // every line is taken.
            mLines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch mClock = Stopwatch.StartNew();
        double mNextFrame = 0, mWaitUntil = 0;
        while (true)
        {
            double mNow = mClock.Elapsed.TotalSeconds;
            if (mNow >= mNextFrame)
            {
                Host.Step(1f / 60f);
                // Advancing from the schedule, not from now, keeps 60 frames a second even after a
                // slow step.
                mNextFrame += 1.0 / 60.0;
                continue;
            }
            string mCommand;
            if (mNow >= mWaitUntil && mLines.TryTake(out mCommand))
            {
                string mTrimmed = mCommand.Trim();
                if (mTrimmed == "quit") break;
                float mSeconds;
                if (mTrimmed.StartsWith("wait ") && float.TryParse(mTrimmed.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out mSeconds))
                {
                    // At now = 10, "wait 2.5" holds commands until 12.5 while frames keep running.
                    mWaitUntil = mNow + mSeconds;
                    continue;
                }
                string mOut = PlayerShell.Exec(mTrimmed);
                if (mOut != string.Empty) Console.WriteLine(mOut.TrimEnd());
                // As on a device, input arrives between frames: two frames run before the next command,
                // so what this one made (a scene loads at a frame's end) has started.
                mWaitUntil = mNextFrame + 1.0 / 60.0;
                continue;
            }
            if (mLines.IsCompleted && mNow >= mWaitUntil) break;
            // Avoids busy-spinning until the next frame is due.
            Thread.Sleep(1);
        }
        // The engine writes PlayerPrefs when the application quits.
        PlayerPrefs.Save();
        return 0;
    }
}
