/*
 * Lays out a paged sticker gallery. Start gives GameDrawPanel to the LuckyPanelMaker as its
 * page-drawing callback, which takes a page id and that page's panels, then sets 93 items and
 * builds the panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using DG.Tweening;

using Honeti;

public class AppleStickerController : MonoBehaviour {

    public RuntimeAnimatorController[] stickActions;
    public GameObject stickPrefab;
    public LuckyPanelMaker stickPanelMaker;

    void Start(){
        //页面
        stickPanelMaker.DrawPanelsOneAt = GameDrawPanel;
        //当前数量
        stickPanelMaker.itemTotal = 93;
        stickPanelMaker.MakeMe();
    }

    /// <summary>
    /// 页面
    /// </summary>
    void GameDrawPanel(int mPageId, GameObject[] mPanels){
        GameObject mPanel = mPanels[0];
        // Each page shows three stickers, one per row. For example, page 2 loads Hamsto06,
        // Hamsto07 and Hamsto08, because D2 pads the id to two digits.
        int mStickId = mPageId * 3;
        float[] mAreaPanelWidth = new float[]{ -300f, 0f, 300f };
        float mAreaPanelHeight = stickPanelMaker.areaPanelHeight - 150f;
                        
        for (int i1 = 0; i1 < 3; i1++){
            GameObject mStickPrefab = Resources.Load<GameObject>("Stick/Hamsto" + String.Format("{0:D2}", mStickId + i1));
            for (int j1 = 0; j1 < 3; j1++){
                GameObject mStickBtnBg = Instantiate(stickPrefab);
                mStickBtnBg.transform.SetParent(mPanel.transform, false);
                // Each row repeats the same sticker three times at x offsets -300, 0 and 300. Each
                // copy gets the animator controller with the same column index, so stickActions
                // needs at least three entries.
                mStickBtnBg.transform.localPosition = new Vector3(mAreaPanelWidth[j1], mAreaPanelHeight);
                    
                GameObject mApple = Instantiate(mStickPrefab);
                mApple.transform.SetParent(mStickBtnBg.transform, false);
                mApple.GetComponent<Animator>().runtimeAnimatorController = stickActions[j1];
            }
                
            // The first row sits 150 below areaPanelHeight, and each later row moves 333 lower.
            mAreaPanelHeight -= 333f;
        }
    }

    void Update(){

    }
}
