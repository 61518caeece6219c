using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// StickerScene (AppleStickerController's gallery): a pager of three characters a page, the
/// character backdrop prefab and the three pose controllers. The controller measures rows from
/// the page's bottom edge, so the pager sits half a page low.
/// </summary>
public static class StickerSceneLayout
{
    public static void Build()
    {
        Ui.Common();
        StickSceneLayout.RegisterCharacters();
        AppleStickerController mCtrl = new GameObject("AppleStickerController").AddComponent<AppleStickerController>();
        GameObject mMain = Ui.Node("StickerPanel", Ui.canvas);
        mCtrl.stickPanelMaker = mMain.AddComponent<LuckyPanelMaker>();
        mCtrl.stickPanelMaker.mainPanel = mMain;
        mCtrl.stickPanelMaker.scrollPanel = Ui.Node("Scroll", mMain);
        mCtrl.stickPanelMaker.areaItemTotal = 3;
        mMain.transform.localPosition = new Vector3(0, -mCtrl.stickPanelMaker.areaPanelHeight / 2);
        mCtrl.stickPrefab = Host.NewPrefab("StickBg", typeof(RectTransform), typeof(Image));
        mCtrl.stickActions = new RuntimeAnimatorController[3];
        for (int i = 0; i < 3; i++)
        {
            mCtrl.stickActions[i] = new RuntimeAnimatorController { name = "Pose" + i };
        }
    }
}
