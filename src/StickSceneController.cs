using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Character select: stickPanelMaker pages one character each. The big button buys the character
/// in view at its price (btnId 99) while it is locked, and picks it (btnId 100) once unlocked.
/// </summary>
public class StickSceneController : MonoBehaviour {

    public static StickSceneController instance;
    public LuckyPanelMaker stickPanelMaker;
    public int stickTotal = 93;
    public string stickUnlocked;
    public Text coinText;
    public BtnManager bigBtn;
    public Text bigBtnText;
    public GameObject msgMainPanel;
    public List<GameObject> msgPanels = new List<GameObject>();
    private int bigBtnState = -1;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        AddCoin(0);
        msgMainPanel.SetActive(false);
        // Unlocked ids are kept as ",0,3,7,", so a lookup of ",3," cannot match inside ",13,".
        stickUnlocked = PlayerPrefs.GetString("StickUnlocked", ",0,");
        stickPanelMaker.DrawPanelsOneAt = DrawPanelAt;
        stickPanelMaker.itemTotal = stickTotal;
        // StickId -1 (a random character each game) opens on the first page.
        stickPanelMaker.itemNowId = Mathf.Max(0, PlayerPrefs.GetInt("StickId", 0));
        stickPanelMaker.updateStatus = true;
        stickPanelMaker.MakeMe();
    }

    void DrawPanelAt(int mPageId, GameObject[] mPanels)
    {
        GameObject mStick = Instantiate(Resources.Load<GameObject>("Stick/Hamsto" + String.Format("{0:D2}", mPageId * stickPanelMaker.areaItemTotal)));
        mStick.transform.SetParent(mPanels[0].transform, false);
        mStick.transform.localPosition = Vector3.zero;
    }

    public int DrawPanelsGetStickId()
    {
        int mId = Mathf.RoundToInt(stickPanelMaker.scrollPanel.transform.localPosition.y / stickPanelMaker.areaPanelHeight) * stickPanelMaker.areaItemTotal;
        return Mathf.Clamp(mId, 0, stickPanelMaker.itemTotal - 1);
    }

    void Update()
    {
        int mState = stickUnlocked.IndexOf("," + DrawPanelsGetStickId() + ",") > -1 ? 1 : 0;
        if (mState != bigBtnState) ShowBigBtn(mState);
    }

    /// <summary>
    /// State 0 shows the price (btnSubId above 5, else 100) and buys; 1 shows "Pick" and picks.
    /// </summary>
    public void ShowBigBtn(int mState)
    {
        bigBtnState = mState;
        bigBtn.btnId = mState > 0 ? 100 : 99;
        bigBtnText.text = mState > 0 ? "Pick" : (bigBtn.btnSubId > 5 ? bigBtn.btnSubId : 100).ToString();
    }

    public void AddCoin(int mAddCoinTotal)
    {
        GlobalHelper.AddCoins(mAddCoinTotal);
        coinText.text = string.Format("{0:D4}", GlobalHelper.GetCoins());
    }

    /// <summary>
    /// Panel 0 (not enough coins): its video button is lit only while a video is ready.
    /// </summary>
    public void ShowMsg(int mType)
    {
        msgMainPanel.SetActive(true);
        for (int i = 0; i < msgPanels.Count; i++)
        {
            msgPanels[i].SetActive(i == mType);
        }
        if (mType == 0)
        {
            bool mReady = GlobalHelper.AdVideoReady();
            Transform mVideoBtn = msgPanels[0].transform.Find("VideoBtn");
            mVideoBtn.GetComponent<Button>().enabled = mReady;
            mVideoBtn.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, mReady ? 1 : 0.25f);
        }
    }

    public void HideMsg()
    {
        msgMainPanel.SetActive(false);
    }
}
