/*
 * Builds the whole main scene in code. It creates the score and store helpers and fills
 * MainController's page and overlay arrays at fixed indexes. It puts labelled buttons on each
 * page, hands pages 8, 9, 10 and overlay 11 to P2PLayout, and wires PlayerController to its HUD,
 * help overlay, board parents and prefabs. Ui.Common must run first, because everything hangs
 * under the Ui.canvas it creates. The array indexes are the page and overlay ids, so a page moved
 * to another slot is reached by a different id.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// MainScene: MainController with its pages, overlays and message, PlayerController with the dice
/// and wall prefabs, the score, the store listener, the 1v1 part (P2PLayout) and the buttons of
/// BtnManager's MainScene branch on the pages where they act.
/// </summary>
public static class MainSceneLayout
{
    /// <summary>
    /// Makes a button through Ui.Btn and writes the label into the "Text" child that Ui.Btn always
    /// adds. mJump and mPageId default to 0 and -1, as in Ui.Btn.
    /// </summary>
    static Button Btn(GameObject mParent, string mName, string mLabel, int mBtnId, int mJump = 0, int mPageId = -1)
    {
        Button mBtn = Ui.Btn(mName, mParent, mBtnId, mJump, mPageId);
        mBtn.transform.Find("Text").GetComponent<Text>().text = mLabel;
        return mBtn;
    }

    /// <summary>
    /// Adds an Image named "Bar" as a child of the button and returns it, for the controller fields
    /// that hold the continue bars.
    /// </summary>
    static Image Bar(Button mBtn)
    {
        return Ui.Img("Bar", mBtn.gameObject);
    }

    public static void Build()
    {
        Ui.Common();
        GameObject mCanvas = Ui.canvas;

        new GameObject("ScoreManager").AddComponent<ScoreManager>();
        new GameObject("GlobalStoreHelper").AddComponent<GlobalStoreHelper>();

        // Background and the 3D board
        GameObject mBg0 = Ui.Img("Background0", mCanvas).gameObject;
        GameObject mBg1 = Ui.Node("Background1", mCanvas);
        GameObject mGround = new GameObject("Ground");

        // Pages
        MainController mMain = new GameObject("MainController").AddComponent<MainController>();
        // Eleven slots, with 3, 6 and 7 left null. The other indexes must match the page ids the
        // controllers open; for example, LuckyP2PNet treats 8 as the 1v1 page and 10 as the room
        // page.
        mMain.gamePages = new GameObject[11];
        string[] mPageNames = { "MenuPage", "GameOverPage", "ContinuePage", null, "GameOverBar", "StorePage", null, null, "OneVsOnePage", "JoinRoomPage", "RoomPage" };
        for (int i = 0; i < mPageNames.Length; i++)
        {
            if (mPageNames[i] != null) mMain.gamePages[i] = Ui.Node(mPageNames[i], mCanvas);
        }
        // Only overlays 0, 2, 7 and 11 are filled; the other slots of the twelve stay null.
        mMain.gameOverlays = new GameObject[12];
        mMain.gameOverlays[0] = Ui.Node("CoinBar", mCanvas);
        mMain.gameOverlays[2] = Ui.Node("GameHud", mCanvas);
        mMain.gameOverlays[7] = Ui.Node("HelpOverlay", mCanvas);
        mMain.gameOverlays[11] = Ui.Node("OpponentsOverlay", mCanvas);
        mMain.coinText = Ui.Label("CoinText", mMain.gameOverlays[0], "0000");

        // 0 menu
        GameObject mMenu = mMain.gamePages[0];
        Ui.Label("MenuTitle", mMenu, "Menu");
        Btn(mMenu, "Play", "Play", 2);
        Btn(mMenu, "Endless", "Endless Pack", 49);
        Btn(mMenu, "OneVsOne", "1v1", 98);
        Btn(mMenu, "Store", "Store", 10);
        Btn(mMenu, "Leaderboard", "Leaderboard", 11);
        Btn(mMenu, "Rate", "Rate", 13);
        Btn(mMenu, "Sound", "Sound", 15);
        Btn(mMenu, "Levels", "Levels", 0, 3);
        Btn(mMenu, "Characters", "Characters", 0, 2);
        Btn(mMenu, "Credits", "Credits", 0, 5);
        Btn(mMenu, "Notice", "Swipe to roll every die; match the top faces", 0, -99);
        GameObject mLangs = Ui.Node("LanguagePopup", mMenu);
        var mLangList = Honeti.I18N.instance._availableLangs;
        // Makes one button per available language, with btnId 600 plus its index, so the third
        // language in the list gets 602.
        for (int i = 0; i < mLangList.Count; i++)
        {
            Btn(mLangs, "Lang" + i, mLangList[i], 600 + i);
        }
        Btn(mLangs, "LanguageClose", "Close", 0, -100);

        // 1 game over and 4 its bar
        Ui.Label("GameOverTitle", mMain.gamePages[1], "Game Over");
        Btn(mMain.gamePages[1], "Next", "Play", 2);
        Btn(mMain.gamePages[1], "Menu", "Menu", 1);
        Btn(mMain.gamePages[4], "Share", "Share", 12);
        Btn(mMain.gamePages[4], "Home", "Home", 0, 1);

        // 2 continue offer
        Ui.Label("ContinueTitle", mMain.gamePages[2], "Continue?");
        Btn(mMain.gamePages[2], "ContinueNo", "No", 20);
        mMain.gameContinueVideoBar = Bar(Btn(mMain.gamePages[2], "ContinueVideo", "Watch a video", 21));
        // The coin price is read from coinUnit() once, here, so the label does not follow later
        // changes of that value.
        mMain.gameContinueCoinBar = Bar(Btn(mMain.gamePages[2], "ContinueCoins", GlobalGameHelper.coinUnit() + " coins", 22));

        // 5 store panel
        Ui.Label("StoreTitle", mMain.gamePages[5], "Store");
        Btn(mMain.gamePages[5], "Shop", "Shop", 0, 4);
        Btn(mMain.gamePages[5], "StoreClose", "Close", 0, 0, 0);

        // 8, 9, 10 and overlay 11: the 1v1 part
        P2PLayout.Build(mMain.gamePages[8], mMain.gamePages[9], mMain.gamePages[10], mMain.gameOverlays[11]);

        // Message 1: the endless-pack offer
        mMain.gameMsgPanel = Ui.Node("MessagePanel", mCanvas);
        // Slot 0 stays null; only message 1, the offer, is built.
        mMain.gameMsgs = new GameObject[2];
        GameObject mOffer = mMain.gameMsgs[1] = Ui.Node("EndlessOffer", mMain.gameMsgPanel);
        Ui.Label("OfferTitle", mOffer, "Try the endless pack?");
        Btn(mOffer, "EndlessYes", "Play", 46);
        Btn(mOffer, "Endless1v1", "1v1", 47);
        Btn(mOffer, "EndlessClose", "Close", 48);
        mMain.gameMsgPanel.SetActive(false);

        // Game HUD (overlay 2) and help (overlay 7)
        PlayerController mPlayer = new GameObject("PlayerController").AddComponent<PlayerController>();
        GameObject mHud = mMain.gameOverlays[2];
        mPlayer.levelTxt = Ui.Label("LevelText", mHud);
        mPlayer.scoreTxt = Ui.Label("ScoreText", mHud);
        ((RectTransform)Btn(mHud, "Tap", "", 80).transform).sizeDelta = new Vector2(1024f, 2048f);
        mPlayer.hintBtn = Btn(mHud, "Hint", "Hint", 50);
        mPlayer.hintStorePanel = Ui.Node("HintStorePanel", mHud);
        mPlayer.hintTotalText = Ui.Label("HintTotal", mPlayer.hintStorePanel, "0");
        mPlayer.hintCoinBar = Btn(mPlayer.hintStorePanel, "HintBuy", "1 hint: " + PlayerController.hintPrice + " coins", 51).image;
        mPlayer.hintVideoBar = Btn(mPlayer.hintStorePanel, "HintVideo", "1 hint: video", 52).image;
        // The hint bars are the buttons' own images. hintStoreBar is also the image
        // GlobalStoreHelper restores when a hint purchase ends. Its label reads hintsBuyedTotal as
        // it is now, 5 unless changed, which gives "5 hints".
        mPlayer.hintStoreBar = Btn(mPlayer.hintStorePanel, "HintStore", GlobalStoreHelper.hintsBuyedTotal + " hints", 53).image;
        mPlayer.helpFinger = Ui.Img("HelpFinger", mMain.gameOverlays[7]);
        mPlayer.helpText = Ui.Label("HelpText", mMain.gameOverlays[7]);
        mPlayer.rollFindLevelLoading = Ui.Label("Loading", mCanvas, "Loading...").gameObject;
        mPlayer.rollFindLevelLoading.SetActive(false);
        mPlayer.bgPanel0 = mBg0;
        mPlayer.bgPanel1 = mBg1;
        // Ground is a plain GameObject without a RectTransform. PlayerShell.Shown therefore checks
        // it only for being active and unscaled, not for its position on screen.
        mPlayer.groundParent = mGround;

        // Dice prefab: the root rolls (rollParent), rollSelf sits on the pivot edge, rollDice shows
        // the faces and is lit by the second material when matched.
        float w = 0.5f;
        mPlayer.diceWidth = w;
        GameObject mDice = Host.NewPrefab("Dice", typeof(LuckyBlockRoll));
        LuckyBlockRoll mRoll = mDice.GetComponent<LuckyBlockRoll>();
        mRoll.rollParent = mDice;
        mRoll.rollWidth = w;
        mRoll.rollActionSpeed = mPlayer.rollingSpeed;
        mRoll.rollSelf = new GameObject("RollSelf");
        mRoll.rollSelf.transform.SetParent(mDice.transform, false);
        // With w = 0.5 this places RollSelf at (0, 0.25, 0.25), half a die up and half a die
        // forward from the root.
        mRoll.rollSelf.transform.localPosition = new Vector3(0, w / 2, w / 2);
        mRoll.rollDice = new GameObject("RollDice");
        mRoll.rollDice.AddComponent<MeshRenderer>();
        mRoll.rollDice.transform.SetParent(mRoll.rollSelf.transform, false);
        mPlayer.dicePrefab = mDice;
        // Index 1 is the matched material. PlayerShell.ShowBoard marks a die with "*" when its
        // renderer holds exactly this second instance.
        mPlayer.diceMaterial = new Material[] { new Material { name = "DiceNormal" }, new Material { name = "DiceMatched" } };

        GameObject mBorder = Host.NewPrefab("Border");
        mBorder.transform.localScale = new Vector3(1f, 0.3f, 1f);
        mPlayer.borderPrefab = mBorder;
    }
}
