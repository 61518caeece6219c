/*
 * Builds UI objects in code. Every node gets a RectTransform and is parented without keeping its
 * world position. Buttons come with a fixed set of child objects and a BtnManager. Common creates
 * the camera, the helpers, the sound clips and the root canvas that each layout hangs everything
 * under.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small toolkit the scene layouts use to build, in code, the objects the engine would load from a scene.
/// </summary>
public static class Ui
{
    public static GameObject canvas;

    public static GameObject Node(string mName, GameObject mParent)
    {
        GameObject mObject = new GameObject(mName, typeof(RectTransform));
        // SetParent with false keeps the local position, so a new node sits at its parent's
        // origin; a null parent leaves the node at the root.
        if (mParent != null) mObject.transform.SetParent(mParent.transform, false);
        return mObject;
    }

    public static T Add<T>(string mName, GameObject mParent) where T : Component
    {
        return Node(mName, mParent).AddComponent<T>();
    }

    public static Text Label(string mName, GameObject mParent, string mText = "")
    {
        Text mLabel = Add<Text>(mName, mParent);
        mLabel.text = mText;
        return mLabel;
    }

    public static Image Img(string mName, GameObject mParent)
    {
        return Add<Image>(mName, mParent);
    }

    public static Button Btn(string mName, GameObject mParent, int btnId = 0, int jump = 0, int pageId = -1, int subId = 0)
    {
        // The button object carries an Image, the Button and the BtnManager, with children named
        // "Image" and "Text". MainSceneLayout writes labels by finding that "Text" child.
        GameObject mObject = Node(mName, mParent);
        mObject.AddComponent<Image>();
        Button mButton = mObject.AddComponent<Button>();
        Img("Image", mObject);
        Label("Text", mObject);
        BtnManager mManager = mObject.AddComponent<BtnManager>();
        mManager.btnId = btnId;
        mManager.btnJumpPage = jump;
        mManager.pageId = pageId;
        mManager.btnSubId = subId;
        return mButton;
    }

    public static InputField Field(string mName, GameObject mParent)
    {
        InputField mField = Add<InputField>(mName, mParent);
        mField.textComponent = Label("Text", mField.gameObject);
        return mField;
    }

    static AudioClip Clip(string mName)
    {
        return new AudioClip { name = mName };
    }

    /// <summary>
    /// The objects every scene holds: camera, canvas, and the persistent helpers (one copy survives scene changes).
    /// </summary>
    public static void Common()
    {
        GameObject mCamera = new GameObject("Main Camera");
        mCamera.tag = "MainCamera";
        mCamera.AddComponent<Camera>();

        GlobalGameHelper mHelper = new GameObject("GlobalGameHelper").AddComponent<GlobalGameHelper>();
        mHelper.colors = new Color[] { new Color(0.16f, 0.5f, 0.73f), new Color(0.56f, 0.27f, 0.68f), new Color(0.15f, 0.68f, 0.38f), new Color(0.83f, 0.33f, 0f) };
        mHelper.bgColor = new Color(0.1f, 0.1f, 0.1f);

        SoundManager mSound = new GameObject("SoundManager").AddComponent<SoundManager>();
        foreach (string mClip in new[] { "hitButton", "errorAudio", "scoreAudio", "moveAudio", "gameOver", "gameOverSuccess", "beginMusic", "gameMusic" })
        {
            // Each clip name must be a public field of SoundManager. GetField returns null for any
            // other name, and calling SetValue on that null then throws.
            typeof(SoundManager).GetField(mClip).SetValue(mSound, Clip(mClip));
        }

        new GameObject("BgStar").AddComponent<BgStarManager>();
        // The canvas is made last and has no parent; Ui.canvas points to the most recently made
        // one.
        canvas = Node("Canvas", null);
    }
}
