using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

using PlatformServices;

/// <summary>
/// MainScene's pages and overlays. Pages (GamePrepare) fill the screen: 0 menu, 1 game over,
/// 2 continue offer, 4 the bar over the game over page, 5 store panel, 8 1v1 menu, 9 join room,
/// 10 room. Overlays (GamePrepareShow/Hide) sit over the game: 0 coin bar, 2 game HUD, 7 help,
/// 11 opponents.
/// </summary>
public class MainController : MonoBehaviour
{
    public static MainController instance;
    //	coins a win pays out on the game over page, one at a time
    public static float coinTimer;

    public GameObject[] gamePages;
    public GameObject[] gameOverlays;
    public int gamePageId = -1;
    public int gameIsPrepared;

    public Text coinText;

    public GameObject gameMsgPanel;
    public GameObject[] gameMsgs;

    public Image gameContinueCoinBar;
    public Image gameContinueVideoBar;
    public float gameContinueTime = 5f;
    public Color gameBarDisableColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public Color[] gameBarEnableColors = new Color[] { new Color(0.2f, 0.7f, 0.3f, 1f), new Color(1f, 0.75f, 0.1f, 1f) };

    float coinTimerNext;
    int mGameIsRunning;

    /// <summary>
    /// -1 over, 1 running, 2 new game waiting for the first tap, 3 continued game waiting for the
    /// tap. Only GameStart moves a stopped game straight to 1, so that is where a play is counted.
    /// </summary>
    public int gameIsRunning
    {
        get { return mGameIsRunning; }
        set
        {
            if (value == 1 && mGameIsRunning < 1)
            {
                GlobalHelper.playTimes = GlobalHelper.GetPlayTimes() + 1;
                GlobalHelper.playTimesNow++;
                PlayerPrefs.SetInt("PlayTimes", GlobalHelper.playTimes);
                PlayerPrefs.Save();
            }
            mGameIsRunning = value;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GlobalGameHelper.SetCamera();
        GamePrepare(0);
    }

    void Update()
    {
        if (!instance)
        {
            instance = this;
        }

        if (GlobalHelper.screenShotNeeded == 1)
        {
            GlobalHelper.screenShotNeeded = 0;
            StartCoroutine(GameScreenShot());
        }

        if (coinTimer > 0 && gamePageId == 1)
        {
            coinTimerNext -= Time.deltaTime;
            if (coinTimerNext <= 0)
            {
                coinTimerNext = 0.05f;
                coinTimer = Mathf.Max(coinTimer - 1, 0);
                AddCoin(1);
            }
        }
    }

    IEnumerator GameScreenShot()
    {
        yield return new WaitForEndOfFrame();
        string tPath = ScreenShot.Capture("ScreenShot.png");
        Share.ShareImage(tPath, GlobalGameHelper.MarketUrl());
    }

    public void AddCoin(int mAddCoinTotal)
    {
        GlobalHelper.AddCoins(mAddCoinTotal);
        coinText.text = string.Format("{0:D4}", GlobalHelper.GetCoins());
    }

    static void SetShown(GameObject[] mObjects, int mId, bool mShow)
    {
        if (mId >= 0 && mId < mObjects.Length && mObjects[mId])
        {
            mObjects[mId].SetActive(mShow);
        }
    }

    /// <summary>
    /// Shows page mId alone. The menu and the game over page make Play ready.
    /// </summary>
    public void GamePrepare(int mId)
    {
        GamePrepareHide();
        gamePageId = mId;
        SetShown(gamePages, mId, true);
        GamePrepareShow(0);

        if (mId == 0 || mId == 1)
        {
            gameIsPrepared = 1;
        }
        if (mId == 1)
        {
            SetShown(gamePages, 4, true);
        }
        else if (mId == 2)
        {
            GameContinueBarStart(gameContinueCoinBar, PlayerController.instance.GameContinueCanUseCoin(), gameBarEnableColors[1]);
            GameContinueBarStart(gameContinueVideoBar, GlobalHelper.AdVideoReady(), gameBarEnableColors[0]);
        }
    }

    void GameContinueBarStart(Image mBar, bool mEnabled, Color mColor)
    {
        mBar.color = mEnabled ? mColor : gameBarDisableColor;
        mBar.StopAllCoroutines();
        mBar.transform.DOKill();
        mBar.transform.localScale = Vector3.one;
        mBar.transform.DOScaleX(0, gameContinueTime);
        mBar.StartCoroutine(GameContinueCountDown());
    }

    IEnumerator GameContinueCountDown()
    {
        yield return new WaitForSeconds(gameContinueTime);
        if (gamePageId == 2)
        {
            GameContinueCallBack();
        }
    }

    /// <summary>
    /// The continue is declined: the game ends on the game over page.
    /// </summary>
    public void GameContinueCallBack()
    {
        gameContinueCoinBar.transform.DOKill();
        gameContinueVideoBar.transform.DOKill();
        if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType == 2)
        {
            SoundManager.instance.Stop();
        }
        GamePrepare(1);
    }

    public void GamePrepareToggle(int mId)
    {
        if (mId >= 0 && mId < gamePages.Length && gamePages[mId])
        {
            gamePages[mId].SetActive(!gamePages[mId].activeSelf);
        }
    }

    public void GamePrepareShow(int mId)
    {
        SetShown(gameOverlays, mId, true);
        if (mId == 0)
        {
            AddCoin(0);
        }
        else if (mId == 2)
        {
            //	the HUD brings back the hint button that a game over hides
            PlayerController.instance.hintBtn.gameObject.SetActive(true);
            PlayerController.instance.AddHint(0);
        }
    }

    public void GamePrepareHide(int mId)
    {
        SetShown(gameOverlays, mId, false);
    }

    /// <summary>
    /// Hides every page and overlay.
    /// </summary>
    public void GamePrepareHide()
    {
        for (int i = 0; i < gamePages.Length; i++)
        {
            SetShown(gamePages, i, false);
        }
        for (int i = 0; i < gameOverlays.Length; i++)
        {
            SetShown(gameOverlays, i, false);
        }
    }

    /// <summary>
    /// Message 1 is the endless-pack offer (buttons 46, 47, 48).
    /// </summary>
    public void GameShowMsg(int mType, string mTitle, string mText, string mBtnText)
    {
        gameMsgPanel.SetActive(true);
        for (int i = 0; i < gameMsgs.Length; i++)
        {
            SetShown(gameMsgs, i, i == mType);
        }
    }

    public void GameHideMsg()
    {
        gameMsgPanel.SetActive(false);
    }
}
