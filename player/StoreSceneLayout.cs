using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// StoreScene: coin text, the four product buttons (btnJumpPage 100..103, each with a "Price"
/// text), restore (1), cloud restore (2), cloud backup (3) and the way back, with the store
/// listener as in MainScene (one copy persists, so a store reached from MainScene keeps its own).
/// </summary>
public static class StoreSceneLayout
{
    static Button Btn(string mName, string mLabel, int mBtnId, int mJump = 0)
    {
        Button mBtn = Ui.Btn(mName, Ui.canvas, mBtnId, mJump);
        mBtn.transform.Find("Text").GetComponent<Text>().text = mLabel;
        return mBtn;
    }

    public static void Build()
    {
        Ui.Common();
        new GameObject("GlobalStoreHelper").AddComponent<GlobalStoreHelper>();
        StoreSceneCtroller mCtrl = new GameObject("StoreSceneCtroller").AddComponent<StoreSceneCtroller>();
        mCtrl.coinText = Ui.Label("CoinText", Ui.canvas, "0000");
        string[] mNames = { "NoAds", "Coins100", "Coins1000", "Hints" };
        string[] mLabels = { "No Ads", GlobalGameHelper.storeCoinsBuyedTotal[0] + " Coins", GlobalGameHelper.storeCoinsBuyedTotal[1] + " Coins", GlobalStoreHelper.hintsBuyedTotal + " Hints" };
        for (int i = 0; i < mNames.Length; i++)
        {
            Ui.Label("Price", Btn(mNames[i], mLabels[i], 0, 100 + i).gameObject, "Buy");
        }
        Btn("Restore", "Restore Purchases", 1);
        Btn("CloudRestore", "Cloud Restore", 2);
        Btn("CloudBackup", "Cloud Backup", 3);
        Btn("Back", "Back", 0, 1);
    }
}
