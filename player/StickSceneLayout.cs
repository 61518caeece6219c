using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// StickScene: the character pager (one character a page), coin text, the big button (99: buy at
/// its price, turned to 100: pick), message 0 with its video button (10) and the way back.
/// </summary>
public static class StickSceneLayout
{
    /// <summary>
    /// Character prefabs "Stick/Hamsto00".."Stick/Hamsto92": blank placeholders with an Animator and
    /// a "Name" text, so the screen dump tells which character is in view.
    /// </summary>
    public static void RegisterCharacters()
    {
        if (Resources.Load<GameObject>("Stick/Hamsto00") != null) return;
        for (int i = 0; i < 93; i++)
        {
            string mName = "Hamsto" + i.ToString("D2");
            GameObject mPrefab = Host.NewPrefab(mName, typeof(Animator));
            Ui.Label("Name", mPrefab, mName);
            Host.RegisterPrefab("Stick/" + mName, mPrefab);
        }
    }

    public static void Build()
    {
        Ui.Common();
        RegisterCharacters();
        float mTop = 512f * Host.screenHeight / Host.screenWidth - 80;
        StickSceneController mCtrl = new GameObject("StickSceneController").AddComponent<StickSceneController>();
        GameObject mMain = Ui.Node("StickPanel", Ui.canvas);
        mCtrl.stickPanelMaker = mMain.AddComponent<LuckyPanelMaker>();
        mCtrl.stickPanelMaker.mainPanel = mMain;
        mCtrl.stickPanelMaker.scrollPanel = Ui.Node("Scroll", mMain);
        mCtrl.coinText = Ui.Label("CoinText", Ui.canvas, "0000");
        mCtrl.coinText.transform.localPosition = new Vector3(350, mTop);
        LevelSceneLayout.Btn("Back", Ui.canvas, "Back", 0, 1, -400, mTop);
        Button mBig = LevelSceneLayout.Btn("BigBtn", Ui.canvas, "100", 99, 0, 0, -mTop + 100);
        mCtrl.bigBtn = mBig.GetComponent<BtnManager>();
        mCtrl.bigBtnText = mBig.transform.Find("Text").GetComponent<Text>();
        GameObject mPanel0;
        mCtrl.msgMainPanel = LevelSceneLayout.MsgPanel(mCtrl.HideMsg, out mPanel0);
        mCtrl.msgPanels.Add(mPanel0);
    }
}
