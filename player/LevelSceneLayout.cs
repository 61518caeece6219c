using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// LevelScene: the world pager (8 worlds a page) and the level pager (20 levels a page), each
/// with its UI panel, sliding in from x = 1536 under a holder at the screen's left edge (x -512);
/// the world and level button prefabs, the endless-pack info, the line prefabs, message 0 with
/// its video button (10), normal worlds (1), endless pack (2) and the way back.
/// </summary>
public static class LevelSceneLayout
{
    public static Button Btn(string mName, GameObject mParent, string mLabel, int mBtnId, int mJump, float mX, float mY)
    {
        Button mBtn = Ui.Btn(mName, mParent, mBtnId, mJump);
        mBtn.transform.Find("Text").GetComponent<Text>().text = mLabel;
        mBtn.transform.localPosition = new Vector3(mX, mY);
        return mBtn;
    }

    /// <summary>
    /// A pager button prefab: Image + Button + BtnManager, a "Text" and the named children, hidden (scale 0).
    /// </summary>
    static GameObject BtnPrefab(string mName, int mBtnId, params string[] mHidden)
    {
        GameObject mPrefab = Host.NewPrefab(mName, typeof(RectTransform), typeof(Image), typeof(Button), typeof(BtnManager));
        mPrefab.GetComponent<BtnManager>().btnId = mBtnId;
        Ui.Label("Text", mPrefab);
        foreach (string mChild in mHidden)
        {
            GameObject mNode = mChild == "Unlock" ? Ui.Label(mChild, mPrefab).gameObject : Ui.Img(mChild, mPrefab).gameObject;
            mNode.transform.localScale = Vector3.zero;
        }
        return mPrefab;
    }

    /// <summary>
    /// The message panel; panel 0 says there are too few coins and offers the video (btnId 10).
    /// "Close" calls mHide, as a listener wired in the scene would.
    /// </summary>
    public static GameObject MsgPanel(UnityAction mHide, out GameObject mPanel0)
    {
        GameObject mMain = Ui.Node("MsgPanel", Ui.canvas);
        mPanel0 = Ui.Node("Msg0", mMain);
        Ui.Label("MsgText", mPanel0, "Not enough coins");
        Btn("VideoBtn", mPanel0, "Watch a video for coins", 10, 0, 0, -150);
        Button mClose = Ui.Add<Button>("Close", mPanel0);
        Ui.Label("Text", mClose.gameObject, "Close");
        mClose.transform.localPosition = new Vector3(0, -300);
        mClose.onClick.AddListener(mHide);
        return mMain;
    }

    public static void Build()
    {
        Ui.Common();
        float mTop = 512f * Host.screenHeight / Host.screenWidth - 80;
        LevelSceneController mCtrl = new GameObject("LevelSceneController").AddComponent<LevelSceneController>();
        mCtrl.bgColor = new Color(0.16f, 0.5f, 0.73f);
        mCtrl.bgImage = Ui.Img("Bg", Ui.canvas);
        mCtrl.bgImage.color = mCtrl.bgColor;
        mCtrl.currentItemColor = new Color(1f, 0.8f, 0.2f);
        mCtrl.worldBtnColors = new Color[] { Color.red, Color.yellow, Color.green, Color.cyan, Color.blue, Color.magenta };

        string[] mNames = { "World", "Level" };
        for (int i = 0; i < 2; i++)
        {
            GameObject mHolder = Ui.Node(mNames[i] + "Holder", Ui.canvas);
            mHolder.transform.localPosition = new Vector3(-512, 0);
            GameObject mMain = Ui.Node(mNames[i] + "Panel", mHolder);
            mMain.transform.localPosition = new Vector3(i == 0 ? 512 : 1536, 0);
            LuckyPanelMaker mMaker = mMain.AddComponent<LuckyPanelMaker>();
            mMaker.mainPanel = mMain;
            mMaker.scrollPanel = Ui.Node("Scroll", mMain);
            mMaker.areaItemTotal = i == 0 ? 8 : 20;
            mMaker.updateStatus = i == 0;
            mMaker.bgColor = i == 0 ? mCtrl.bgColor : new Color(0.15f, 0.68f, 0.38f);
            mCtrl.panelMaker.Add(mMaker);
            GameObject mUi = Ui.Node(mNames[i] + "UI", mHolder);
            mUi.transform.localPosition = mMain.transform.localPosition;
            mCtrl.panelMakerUIMainPanel.Add(mUi);
        }
        Ui.Label("WorldTitle", mCtrl.panelMakerUIMainPanel[0], "Worlds").transform.localPosition = new Vector3(0, mTop - 100);
        mCtrl.levelText = Ui.Label("LevelText", mCtrl.panelMakerUIMainPanel[1]);
        mCtrl.levelText.transform.localPosition = new Vector3(0, mTop - 100);

        mCtrl.coinText = Ui.Label("CoinText", Ui.canvas, "0000");
        mCtrl.coinText.transform.localPosition = new Vector3(350, mTop);
        Btn("Back", Ui.canvas, "Back", 0, 1, -400, mTop);
        Btn("Worlds", Ui.canvas, "Worlds", 1, 0, -200, -mTop);
        Btn("EndlessPack", Ui.canvas, "Endless Pack", 2, 0, 200, -mTop);

        mCtrl.worldPanelBtnPrefab = BtnPrefab("WorldBtn", 50, "Unlock", "Unlocked", "Locked");
        mCtrl.levelPanelBtnPrefab = BtnPrefab("LevelBtn", 60, "Locked");
        mCtrl.worldEndlessPackInfoPrefab = Host.NewPrefab("EndlessPackInfo", typeof(RectTransform));
        mCtrl.worldEndlessPackInfoPrefab.transform.localPosition = new Vector3(0, mCtrl.panelMaker[0].areaPanelHeight / 2 - 150);
        Ui.Label("Info", mCtrl.worldEndlessPackInfoPrefab, "Endless Pack: worlds 120-125, unlock each with coins");
        mCtrl.linePrefab = Host.NewPrefab("Line", typeof(LineRenderer)).GetComponent<LineRenderer>();
        mCtrl.lineImagePrefab = Host.NewPrefab("LineImage", typeof(RectTransform), typeof(Image)).GetComponent<Image>();

        GameObject mPanel0;
        mCtrl.msgMainPanel = MsgPanel(mCtrl.HideMsg, out mPanel0);
        mCtrl.msgPanels.Add(mPanel0);
    }
}
