/*
 * Drives the game from text commands. Setup resets the host, creates the data and cloud folders,
 * sets the screen size and server address, and registers every scene builder. Exec then turns each
 * command into a tap, swipe, drag, typed text, scene load or time step, acting only on objects
 * that Shown accepts as visible. Buttons are found through ButtonLabels, by object name or by
 * shown label. Setup must run before Exec, because the scenes and the screen size come from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's side of the game: registers the scenes, applies the settings and answers the typed commands.
/// </summary>
public static class PlayerShell
{
    /// <summary>
    /// Maps each scene name to the layout method that builds it; the "scene" command accepts only
    /// these keys.
    /// </summary>
    public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>
    {
        { "MainScene", MainSceneLayout.Build },
        { "LevelScene", LevelSceneLayout.Build },
        { "StickScene", StickSceneLayout.Build },
        { "StickerScene", StickerSceneLayout.Build },
        { "StoreScene", StoreSceneLayout.Build },
        { "IntroScene", IntroSceneLayout.Build },
    };

    public static void Setup(string mDataPath, string mCloudPath, string mServer, int mWidth = 1080, int mHeight = 1920)
    {
        Host.Reset();
        System.IO.Directory.CreateDirectory(mDataPath);
        System.IO.Directory.CreateDirectory(mCloudPath);
        Host.dataPath = mDataPath;
        Host.screenWidth = mWidth;
        Host.screenHeight = mHeight;
        PlatformServices.Cloud.folder = mCloudPath;
        LuckyP2PNet.gameServerAddress = mServer;
        foreach (var mScene in scenes) Host.RegisterScene(mScene.Key, mScene.Value);
    }

    /// <summary>
    /// Runs one typed command and returns what it prints. "wait" runs frames in game time here;
    /// the interactive loop waits in real time instead.
    /// </summary>
    public static string Exec(string mLine)
    {
        // Splits into at most three words, so with "type Name hello world" the third word is
        // "hello world" and typed text may hold spaces. mArg takes everything after the first word
        // instead, so "tap Play Now" looks for a button called "Play Now".
        string[] mWords = mLine.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (mWords.Length == 0) return string.Empty;
        string mArg = mWords.Length > 1 ? mLine.Trim().Substring(mWords[0].Length).Trim() : string.Empty;
        switch (mWords[0])
        {
            case "show": return Show();
            case "tap": return Tap(mArg);
            case "swipe": return Swipe(mArg);
            case "drag":
                float mDy;
                if (!float.TryParse(mArg, NumberStyles.Float, CultureInfo.InvariantCulture, out mDy)) return "drag needs a number of pixels, e.g. drag -600";
                Drag(mDy);
                return string.Empty;
            case "type":
                if (mWords.Length < 3) return "type needs a field name and a text";
                return Type(mWords[1], mWords[2]);
            case "scene":
                if (!scenes.ContainsKey(mArg)) return "no scene named " + mArg + " (scenes: " + string.Join(", ", scenes.Keys) + ")";
                SceneManager.LoadScene(mArg);
                Host.Step();
                Host.Step();
                return string.Empty;
            case "wait":
                float mSeconds;
                if (!float.TryParse(mArg, NumberStyles.Float, CultureInfo.InvariantCulture, out mSeconds)) return "wait needs seconds, e.g. wait 2";
                Host.Run(mSeconds);
                return string.Empty;
            default:
                return "unknown command: " + mWords[0] + " (commands: tap NAME, swipe up|down|left|right, drag DY, type NAME TEXT, scene NAME, wait SECONDS, show, quit)";
        }
    }

    static bool Shown(GameObject mObject)
    {
        // An object counts as hidden when it is inactive, or when it or any ancestor has a zero x
        // or y scale.
        if (mObject == null || !mObject.activeInHierarchy) return false;
        for (Transform t = mObject.transform; t != null; t = t.parent)
        {
            if (t.localScale.x == 0 || t.localScale.y == 0) return false;
        }
        if (!(mObject.transform is RectTransform)) return true;
        // UI is laid out 1024 units wide around the canvas centre; what lies outside is off screen.
        Vector3 mPos = mObject.transform.position;
        // With the default 1080x1920 screen the half height is 512 * 1920 / 1080, about 910.2. A
        // UI object therefore counts as shown within 513 units sideways and about 911.2 up or
        // down; the extra unit lets objects lying exactly on the edge pass.
        float mHalfHeight = 512f * Host.screenHeight / Host.screenWidth;
        return Mathf.Abs(mPos.x) <= 513 && Mathf.Abs(mPos.y) <= mHalfHeight + 1;
    }

    static List<T> ShownOf<T>() where T : Component
    {
        // Collects component T from every object that passes Shown and drops the objects that have
        // no T.
        return Host.AllObjects().Where(Shown).Select(o => o.GetComponent<T>()).Where(c => c != null).ToList();
    }

    /// <summary>
    /// The shown texts inside each shown button (its label, a price...).
    /// </summary>
    static Dictionary<Button, List<string>> ButtonLabels()
    {
        // Every shown button starts with an empty list, so a button with no text still appears.
        var mLabels = ShownOf<Button>().ToDictionary(b => b, b => new List<string>());
        foreach (Text mText in ShownOf<Text>())
        {
            // A text is credited to its nearest Button ancestor, and only when that button is
            // itself shown; blank texts are skipped.
            Button mButton = mText.GetComponentInParent<Button>();
            if (mButton != null && mLabels.ContainsKey(mButton) && mText.text.Trim() != string.Empty) mLabels[mButton].Add(mText.text.Trim());
        }
        return mLabels;
    }

    static string Tap(string mName)
    {
        var mLabels = ButtonLabels();
        // Tries the object name over all buttons first, then a shown label text. When two buttons
        // match, the first in ButtonLabels' order wins.
        Button mButton = mLabels.Keys.FirstOrDefault(b => b.gameObject.name == mName) ?? mLabels.Keys.FirstOrDefault(b => mLabels[b].Contains(mName));
        if (mButton == null) return "no button named " + mName + " is shown";
        if (!mButton.enabled) return mName + " is not enabled";
        mButton.onClick.Invoke();
        return string.Empty;
    }

    /// <summary>
    /// Presses at mFrom and steps once, then moves in mSteps equal parts with a step after each,
    /// then releases at mFrom + mMove and steps again. That makes mSteps + 2 frames in all: 3 for a
    /// swipe and 8 for a drag.
    /// </summary>
    static void Press(Vector3 mFrom, Vector3 mMove, int mSteps)
    {
        Host.SetMouse(true, mFrom);
        Host.Step();
        for (int i = 1; i <= mSteps; i++)
        {
            Host.SetMouse(true, mFrom + mMove * ((float)i / mSteps));
            Host.Step();
        }
        Host.SetMouse(false, mFrom + mMove);
        Host.Step();
    }

    static string Swipe(string mWay)
    {
        int mIndex = Array.IndexOf(new[] { "up", "right", "down", "left" }, mWay);
        if (mIndex < 0) return "swipe needs up, down, left or right";
        Vector3[] mMoves = { Vector3.up, Vector3.right, Vector3.down, Vector3.left };
        // Makes one 120-pixel move from the screen centre in a single step.
        Press(new Vector3(Host.screenWidth / 2f, Host.screenHeight / 2f), mMoves[mIndex] * 120f, 1);
        return string.Empty;
    }

    static void Drag(float mDy)
    {
        // Moves in six equal steps from the centre, so "drag -600" moves the pointer 100 pixels in
        // negative y each frame.
        Press(new Vector3(Host.screenWidth / 2f, Host.screenHeight / 2f), new Vector3(0, mDy), 6);
    }

    static string Type(string mName, string mText)
    {
        InputField mField = ShownOf<InputField>().FirstOrDefault(f => f.gameObject.name == mName);
        if (mField == null) return "no text field named " + mName + " is shown";
        // The field is found only among shown fields, by object name, and its text is set
        // directly.
        mField.text = mText;
        return string.Empty;
    }

    public static string Show()
    {
        StringBuilder mOut = new StringBuilder();
        mOut.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (Text mText in ShownOf<Text>())
        {
            // Texts inside a button are left out here; they are listed with their button below.
            if (mText.text.Trim() == string.Empty || mText.GetComponentInParent<Button>() != null) continue;
            mOut.AppendLine("  " + mText.gameObject.name + ": " + mText.text.Replace("\n", " / "));
        }
        List<string> mButtons = new List<string>();
        foreach (var mLabel in ButtonLabels())
        {
            // Each button prints as its name followed by its quoted labels, plus " off" when the
            // component is disabled; for example [Play "Play"] or [Hint "Hint" off].
            mButtons.Add("[" + mLabel.Key.gameObject.name + string.Concat(mLabel.Value.Select(l => " \"" + l.Replace("\n", " / ") + "\"")) + (mLabel.Key.enabled ? "" : " off") + "]");
        }
        mOut.AppendLine("buttons: " + string.Join(" ", mButtons));
        ShowBoard(mOut);
        if (PlatformServices.Ads.bannerShown) mOut.AppendLine("banner ad: shown");
        // Lists sound from every object with an AudioSource, not only from the shown ones.
        foreach (AudioSource mSource in Host.AllObjects().Select(o => o.GetComponent<AudioSource>()).Where(s => s != null))
        {
            if (mSource.isPlaying && mSource.clip != null) mOut.AppendLine("music: " + mSource.clip.name);
            if (mSource.lastOneShot != null) mOut.AppendLine("last sound: " + mSource.lastOneShot.name);
        }
        return mOut.ToString();
    }

    /// <summary>
    /// The 6x6 board as the camera sees it, top row first: each die's top face (1-6), "*" when it is
    /// lit as matched, and the walls between tiles.
    /// </summary>
    static void ShowBoard(StringBuilder mOut)
    {
        PlayerController mPlayer = PlayerController.instance;
        // Draws nothing when there is no player, when the ground is hidden, or when no board has
        // been built under the ground yet.
        if (mPlayer == null || !Shown(mPlayer.groundParent) || mPlayer.groundParent.transform.childCount == 0) return;
        BindingFlags mFlags = BindingFlags.NonPublic | BindingFlags.Instance;
        // tileData and rollAngleToFaceData are private, so they are read by reflection. If either
        // field is renamed, GetField returns null and this line throws.
        var mTiles = (PuzzleTileInfo[])typeof(PlayerController).GetField("tileData", mFlags).GetValue(mPlayer);
        var mFaces = (Hashtable)typeof(PlayerController).GetField("rollAngleToFaceData", mFlags).GetValue(mPlayer);
        mOut.AppendLine("board:");
        mOut.AppendLine("  +---+---+---+---+---+---+");
        // Rows run from y = 5 down to 0 and tiles are stored row by row, so the tile at x 2, y 3
        // is tile 3 * 6 + 2 = 20.
        for (int y = 5; y >= 0; y--)
        {
            StringBuilder mRow = new StringBuilder("  |");
            StringBuilder mWall = new StringBuilder("  +");
            for (int x = 0; x < 6; x++)
            {
                PuzzleTileInfo mTile = mTiles[y * 6 + x];
                string mCell = "   ";
                // A die scaled to zero width is drawn as an empty cell.
                if (mTile.block != null && mTile.block.blockRoll.rollDice.transform.localScale.x > 0)
                {
                    // The face id is looked up in the angle-to-face table and raised by one, so a
                    // stored 0 prints as 1.
                    int mFace = (int)mFaces[mTile.block.blockRoll.GetFaceId()] + 1;
                    bool mLit = mTile.block.blockRoll.rollDice.GetComponent<MeshRenderer>().material == mPlayer.diceMaterial[1];
                    mCell = " " + mFace + (mLit ? "*" : " ");
                }
                // A bar is always drawn to the right of the last column, and elsewhere only when
                // this tile's tileBorders[1] is 1.
                mRow.Append(mCell).Append(x == 5 || mTile.tileBorders[1] == 1 ? "|" : " ");
                // The line under a row is solid along the bottom row, and elsewhere where the tile
                // below has tileBorders[0] set to 1.
                bool mBelowWall = y == 0 || mTiles[(y - 1) * 6 + x].tileBorders[0] == 1;
                mWall.Append(mBelowWall ? "---+" : "   +");
            }
            mOut.AppendLine(mRow.ToString());
            mOut.AppendLine(mWall.ToString());
        }
    }
}
