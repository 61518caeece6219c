/*
 * Handles clicks for buttons in several scenes from one method, steered by inspector fields.
 * btnJumpPage 1–5 loads a scene, -99 and -100 destroy the button or its parent, and 100 and up
 * marks a store product whose id is the value minus 100. Otherwise btnId, read together with the
 * active scene's name, picks an action on the scene's singleton controllers, the sound manager,
 * the store or the network objects. Start adds the click listener, registers store buttons and
 * fills in their localized price. btnSoundId controls the click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;

using Honeti;

public class BtnManager : MonoBehaviour{
    /// <summary>
    /// Meaning depends on the scene. For example, 15 is the sound toggle in MainScene, while 13
    /// opens the market URL in both MainScene and IntroScene.
    /// </summary>
    public int btnId;
    /// <summary>
    /// 0 leaves the decision to btnId. From 100 up it maps to a product id, so 103 becomes product
    /// "3".
    /// </summary>
    public int btnJumpPage;
    /// <summary>
    /// 1 plays the click before any action. 2, -1 and 0 are handled after the action at the end of
    /// OnClick.
    /// </summary>
    public int btnSoundId = 1;
    /// <summary>
    /// Extra argument whose meaning depends on the button: a sticker price when above 5, a world id
    /// for unlock and difficulty buttons, or a level number for level buttons, where 0 is ignored.
    /// </summary>
    public int btnSubId;
    /// <summary>
    /// In MainScene, 0 or more makes the button a page switch, handled before btnId. 100 toggles
    /// the current page instead of switching.
    /// </summary>
    public int pageId = -1;
    public Button btnSelf;
    /// <summary>
    /// Looping fade shown while a purchase or restore is pending. KillBtnSequence runs before each
    /// new one is built so the loops don't stack.
    /// </summary>
    private Sequence btnSequence;
    private Sequences btnSequences;

    /// <summary>
    /// Caches the Button early so btnSelf is set before Start runs. Start fetches it again.
    /// </summary>
    void Awake() {
        btnSelf = GetComponent<Button>();
	}

    // Use this for initialization
    void Start(){
        btnSelf = GetComponent<Button>();
        btnSelf.onClick.AddListener(()=>{
            OnClick();
        });
 
        if(btnId == 15){
            // The sound icon is synced to the saved state only in MainScene.
            if(gameObject.scene.name == "MainScene")SoundBtnChangePng();
        }
        
        if(btnJumpPage >= 100){
            // The button is registered in GlobalStoreHelper.buyBtns under its product id. For
            // example, btnJumpPage 102 registers "2".
            int bid = btnJumpPage - 100;
            GlobalStoreHelper.buyBtns[bid.ToString()] = gameObject;
            // The price is filled in only when the store has finished initialising (initStatus 1)
            // and has a controller. Otherwise the label keeps its default text.
            if(GlobalStoreHelper.initStatus == 1 && GlobalStoreHelper.mController != null){
                var mProduct = GlobalStoreHelper.mController.products.WithID(bid.ToString());
                if (mProduct != null) {
                    var mPriceTran = transform.Find("Price");
                    if(mPriceTran != null) {
                        mPriceTran.GetComponent<Text>().text = mProduct.metadata.localizedPriceString;
                    }
                }
            }
            // Product 0 is disabled and drawn as bought when AdIsDisable returns a positive value.
            if(bid == 0 && GlobalHelper.AdIsDisable() > 0){
                GetComponent<Button>().enabled = false;
                StoreSceneCtroller.StoreBuyedImage(gameObject);
            }
        }
    }
	
	// Update is called once per frame
    void Update(){
        
    }
    
    /// <summary>
    /// Maps soundStatus to an icon: 1 gives SoundOff, -1 gives MusicOff, and any other value gives
    /// SoundOn. The button needs a child named "Image".
    /// </summary>
    void SoundBtnChangePng(){
        string mBtnIconSuffix = "SoundOn";
        if(SoundManager.instance.soundStatus == 1){
            mBtnIconSuffix = "SoundOff";
        }else if(SoundManager.instance.soundStatus == -1){
            mBtnIconSuffix = "MusicOff";
        }
        Image iconImg = transform.Find("Image").GetComponent<Image>();
        iconImg.sprite = Resources.Load<Sprite>("Selrelia/Images/Btn/Btn_" + mBtnIconSuffix);
    }
        
    /// <summary>
    /// Sets GlobalHelper.screenShotNeeded to 1. When mHideOverPage is true and page 1 is showing,
    /// gamePages[4] is scaled to zero around the request and restored an end-of-frame later.
    /// </summary>
    IEnumerator BtnScreenShotDelay(){
        bool mHideOverPage = false;  
        
        if(mHideOverPage && MainController.instance != null && MainController.instance.gamePageId == 1){
            MainController.instance.gamePages[4].transform.localScale = new Vector3(0, 0, 0);
            yield return new WaitForEndOfFrame();
        }

        GlobalHelper.screenShotNeeded = 1;

        if(mHideOverPage && MainController.instance != null && MainController.instance.gamePageId == 1){
            yield return new WaitForEndOfFrame();
            MainController.instance.gamePages[4].transform.localScale = new Vector3(1, 1, 1);
        }
        yield return null;
    }
    
    void OnClick(){
        // Saved so that a branch setting btnSoundId to 0 can have it restored at the end.
        int mSoundId = btnSoundId;
        if(btnSoundId == 1)SoundManager.instance.PlaySound(SoundManager.instance.hitButton, false, true, 1f);
        // Set before any early return, so jump and destroy buttons set it too.
        GlobalGameHelper.btnClicked = 3;
        string mSceneName = gameObject.scene.name;

        // 1–5 load a scene. Any value from 1 to 99 returns here, so btnId is never consulted for
        // those buttons.
        if(btnJumpPage > 0 && btnJumpPage < 100){
            if(btnJumpPage == 1)SceneManager.LoadScene("MainScene");
            else if(btnJumpPage == 2)SceneManager.LoadScene("StickScene");
            else if(btnJumpPage == 3)SceneManager.LoadScene("LevelScene");
            else if(btnJumpPage == 4)SceneManager.LoadScene("StoreScene");
            else if(btnJumpPage == 5)SceneManager.LoadScene("IntroScene");
            return;
        }else if(btnJumpPage == -99){
            Destroy(gameObject);
            return;
        }else if(btnJumpPage == -100){
            Destroy(gameObject.transform.parent.gameObject);
            return;
        }

        //MainScene
        if (mSceneName == "MainScene"){
            // Page buttons return before any btnId check.
            if(pageId > -1){
                if(pageId == 100){
                    MainController.instance.GamePrepareHide();
                    MainController.instance.GamePrepareToggle(MainController.instance.gamePageId);
                    return;
                }
                // Page 0 forces single-player mode. Page 8 also cancels matchmaking and marks the
                // game as not running (-1) before switching.
                if(pageId == 0){
                    PlayerController.instance.gameMode = 0;
                }else if(pageId == 8){
                    PlayerP2PNet.gameStatus = 0;
                    LuckyP2PNet.instance.gameFindingGameServer = false;
                    MainController.instance.gameIsRunning = -1;
                }
                MainController.instance.GamePrepare(pageId);
                return;
            }
            // Replay sets gameIsRunning to -1 so GamePrepare(0) rebuilds the game. The background
            // then fades over two seconds to another palette colour, and DOKill first stops any
            // unfinished fade.
            if(btnId == 1){//重玩当前状态
                MainController.instance.gameIsRunning = -1;
                MainController.instance.GamePrepare(0);
                
                //change color
                var mImage = PlayerController.instance.bgPanel0.GetComponent<Image>();
                mImage.DOKill();
                GlobalGameHelper.colorId = GlobalHelper.RandomGetDifferentInt(GlobalGameHelper.colorId, GlobalGameHelper.instance.colors.Length - 1);
                mImage.DOColor(GlobalGameHelper.instance.colors[GlobalGameHelper.colorId], 2);
            }else if(btnId == 2){//主菜单->玩
                // Acts only once the game is prepared. In multiplayer (gameMode above 0), match
                // type 0 searches for a public game, while match type 1 recreates the room as host
                // or rejoins it as guest. Single-player starts directly.
                if(MainController.instance.gameIsPrepared > 0){
                    if(PlayerController.instance.gameMode > 0){
                        if(LuckyP2PNet.instance.gameMatchType == 0){
                            PlayerP2PNet.instance.PublicFindGame();
                        }else if(LuckyP2PNet.instance.gameMatchType == 1){
                            if(LuckyP2PNet.instance.privateGameIsHost){
                                LuckyP2PNet.instance.GameReCreatedRoom();
                            }else{
                                LuckyP2PNet.instance.GameJoinedRoom();
                            }
                        }
                    }else{
                        PlayerController.instance.GameStart();
                    }
                }
            }else if(btnId == 10){//商店
                MainController.instance.GamePrepare(5);
            }else if(btnId == 11){//排行
                GlobalMarketHelper.ShowLeaderboard();
            }else if (btnId == 12) {
                StartCoroutine(BtnScreenShotDelay());
            }else if (btnId == 13) {
                Application.OpenURL(GlobalGameHelper.MarketUrl());
            }else if (btnId == 15) {//10-声音开关
                // Cycles the state: 0 becomes -1 when soundMusicType is positive (music stops),
                // otherwise 1; -1 becomes 1; any other value becomes 0 and restarts beginMusic
                // when music type is positive. With music type 1, taps go 0, -1, 1, 0.
                if(SoundManager.instance.soundStatus == 0){
                    if(SoundManager.instance.soundMusicType > 0){
                        SoundManager.instance.soundStatus = -1;
                        SoundManager.instance.Stop();
                    }else{
                        SoundManager.instance.soundStatus = 1;
                    }
                }else if(SoundManager.instance.soundStatus == -1){
                    SoundManager.instance.soundStatus = 1;
                }else{
                    SoundManager.instance.soundStatus = 0;
                    if(SoundManager.instance.soundMusicType > 0){
                        SoundManager.instance.Stop();
                        SoundManager.instance.PlayMusic(SoundManager.instance.beginMusic, true);
                    }
                }
                SoundBtnChangePng();
                SoundManager.instance.Config(SoundManager.instance.soundStatus);
                // The confirming click is skipped when the new state is 1.
                if(SoundManager.instance.soundStatus != 1){
                    SoundManager.instance.PlaySound(SoundManager.instance.hitButton, false, true, 1f);
                }
            }else if (btnId >= 20 && btnId <= 22) {//ret1,2
                // Pauses both continue bars' tweens and stops their coroutines before any choice
                // is acted on. 20 declines, 21 requests video 0, and 22 pays.
                MainController.instance.gameContinueCoinBar.transform.DOPause();
                MainController.instance.gameContinueVideoBar.transform.DOPause();
                MainController.instance.gameContinueCoinBar.StopAllCoroutines();
                MainController.instance.gameContinueVideoBar.StopAllCoroutines();
                if(btnId == 20){
                    MainController.instance.GameContinueCallBack();
                }else if(btnId == 21){
                    GlobalHelper.AdShowVideo(0);
                }else if(btnId == 22){
                    // Example: with coinUnit 50 and 40 coins, nothing is charged and the decline
                    // callback runs instead of a restart.
                    if(GlobalHelper.GetCoins() >= GlobalGameHelper.coinUnit()){
                        MainController.instance.AddCoin(-GlobalGameHelper.coinUnit());
                        PlayerController.instance.GameRestart();
                    }else{
                        MainController.instance.GameContinueCallBack();
                    }
                }
            }else if(btnId == 46){//TestEndless
                MainController.instance.GameHideMsg();
                // Sets the promo flag and world 120, and passes mRecord[1] raised to at least 3 as
                // the third LevelDataSet argument: a stored 1 becomes 3, while 5 stays 5.
                PlayerPrefs.SetInt("PromoEndlessPackage", 1);
                PlayerPrefs.SetInt("World", 120);
                PlayerPrefs.Save();
                int[] mRecord = GlobalHelper.LevelDataRead(120);
                GlobalHelper.LevelDataSet(120, 3, mRecord[1] < 3 ? 3 : mRecord[1], 0, true);
                PlayerController.instance.GameStart();
            }else if (btnId == 47) {
                MainController.instance.GameHideMsg();
                MainController.instance.GamePrepare(8);
            }else if (btnId == 48) {
                MainController.instance.GameHideMsg();
            }else if (btnId == 49) {
                PlayerPrefs.SetInt("World", 120);
                PlayerPrefs.Save();
                // Copies fields 1 and 2 of world 0's record into world 120, with 1 as the second
                // argument, then restarts.
                var mRecord = GlobalHelper.LevelDataRead(0);
                GlobalHelper.LevelDataSet(120, 1, mRecord[1], mRecord[2], true);
                MainController.instance.gameIsRunning = -1;
                PlayerController.instance.GameStart();
            }else if (btnId == 50) {
                // A tap while the hint store is open closes it. Otherwise nothing happens if a
                // hint is already used, the game isn't running or rollingStatus is non-zero. A
                // hint is free in world 120 below level 5 and otherwise costs one from HintTotal.
                bool mShowing = PlayerController.instance.hintStorePanel.gameObject.activeSelf;
                if(mShowing){
                    PlayerController.instance.hintStorePanel.gameObject.SetActive(false);
                }else{
                    if (PlayerController.hintIsUsed > 0 || MainController.instance.gameIsRunning < 1 || PlayerController.instance.rollingStatus != 0) return;
                    bool mLearnWorkThrough = PlayerController.world == 120 && PlayerController.level < 5;
                    if(mLearnWorkThrough || PlayerPrefs.GetInt("HintTotal") > 0){
                        // hintIsUsed 1 makes later taps stop at the check above. The hint is shown
                        // by restarting with helpIsShowing set.
                        PlayerController.hintIsUsed = 1;
                        if(!mLearnWorkThrough)PlayerController.instance.AddHint(-1);
                        MainController.instance.gameIsRunning = -1;
                        PlayerController.instance.helpIsShowing = true;
                        PlayerController.instance.GameStart();
                    }else{
                        if(!mShowing){
                            // With no hints, opens the hint store. Its coin bar is greyed when
                            // coins are below hintPrice, and its video bar is greyed when no video
                            // is ready.
                            PlayerController.instance.hintStorePanel.gameObject.SetActive(true);
                            MainController.instance.GamePrepareShow(0);
                            PlayerController.instance.AddHint(0);
                            if(GlobalHelper.GetCoins() < PlayerController.hintPrice){
                                PlayerController.instance.hintCoinBar.color = MainController.instance.gameBarDisableColor;
                            }else{
                                PlayerController.instance.hintCoinBar.color = MainController.instance.gameBarEnableColors[1];
                            }
                            if(!GlobalHelper.AdVideoReady()){
                                PlayerController.instance.hintVideoBar.color = MainController.instance.gameBarDisableColor;
                            }else{
                                PlayerController.instance.hintVideoBar.color = MainController.instance.gameBarEnableColors[0];
                            }
                        }
                    }
                }
            }else if (btnId == 51) {
                // Buys one hint for hintPrice coins, then checks the balance again. Example: price
                // 30 with 50 coins buys one, leaves 20 and greys the bar.
                if(GlobalHelper.GetCoins() >= PlayerController.hintPrice){
                    MainController.instance.AddCoin(-PlayerController.hintPrice);
                    PlayerController.instance.AddHint(1);
                }
                if(GlobalHelper.GetCoins() < PlayerController.hintPrice){
                    PlayerController.instance.hintCoinBar.color = MainController.instance.gameBarDisableColor;
                }
            }else if (btnId == 52) {
                // Video 2 is requested only if one is ready. Otherwise the tap does nothing.
                if(GlobalHelper.AdVideoReady())GlobalHelper.AdShowVideo(2);
            }else if (btnId == 53) {
                // Buys product "3" in-game. Until KillBtnSequence runs, the hint store bar pulses
                // between half and full alpha every half second.
                string mBuyId = "3";
                if(StoreCheckCanBuy(mBuyId)){
                    var mTrans = PlayerController.instance.hintStoreBar;
                    KillBtnSequence();
                    btnSequence = DOTween.Sequence();
                    btnSequence.Append(mTrans.DOFade(0.5f, 0.5f));
                    btnSequence.Append(mTrans.DOFade(1, 0.5f));
                    btnSequence.SetLoops(-1);
                    GlobalStoreHelper.mController.InitiatePurchase(mBuyId);
                }else{
                    GlobalHelper.PopMsgWithTitle("Sorry, Can't buy this item at present.", "Error");
                }
            }else if(btnId == 80){//tap only onemore
                PlayerController.instance.GameOneTap();
            }else if(btnId == 98){//1v1
                LuckyP2PNet.instance.gameMatchType = 0;
                MainController.instance.GamePrepare(8);
            }else if(btnId == 99){//2v2loading返回上一页
                // Leaving the loading page always cancels matchmaking. In a private match with
                // clients present, the host returns to room page 10, while a guest sends "-10" and
                // then goes to page 8 with match type reset to 0. With no clients, the player also
                // goes to page 8.
                PlayerP2PNet.gameStatus = 0;
                LuckyP2PNet.instance.gameFindingGameServer = false;
                MainController.instance.gameIsRunning = -1;
                if(LuckyP2PNet.instance.gameMatchType == 1){
                    int mGotoPage = 8;
                    if(LuckyP2PNet.instance.clientInfos.Count > 0){
                        if(LuckyP2PNet.instance.privateGameIsHost){
                            MainController.instance.GamePrepare(10);
                            mGotoPage = -1;
                        }else{
                            LuckyP2PNet.instance.SocketSend("-10", -1, string.Empty);
                        }
                    }
                    if(mGotoPage != -1){
                        LuckyP2PNet.instance.gameMatchType = 0;
                        MainController.instance.GamePrepare(mGotoPage);
                    }
                }else{
                    MainController.instance.GamePrepare(8);
                }
            }else if(btnId == 100){//1v1公开开始对局
                PlayerController.instance.gameMode = 1;
                PlayerP2PNet.instance.PublicFindGame();
            }else if(btnId == 101){//1v1好友房间
                PlayerController.instance.gameMode = 1;
                // Prefills the join field only when a previous room id is stored.
                if(LuckyP2PNet.instance.privateGameLastRoomId != string.Empty){
                    PlayerP2PNet.instance.privateGameJoinRoomIDText.text = LuckyP2PNet.instance.privateGameLastRoomId;
                }
                MainController.instance.GamePrepare(9);
            }else if(btnId == 102){//2v2创建房间
                // Page 10 is prepared before the room is created.
                MainController.instance.GamePrepare(10);
                LuckyP2PNet.instance.GameCreateRoom();
            }else if(btnId == 103){//2v2加入房间
                LuckyP2PNet.instance.GameJoinRoom();
            }else if(btnId == 104){//2v2分享房间ID
                LuckyP2PNet.instance.GameShareRoomID();
            }else if(btnId == 105){//2v2进入对局
                PlayerP2PNet.instance.PrivateGameStart();
            }else if(btnId >= 600 && btnId <= 700){//语言选择
                // btnId 600 picks the first entry of _availableLangs and 603 the fourth. The
                // current page is then prepared again.
                var mLang = I18N.instance._availableLangs[btnId - 600];
                I18N.instance.setLanguage(mLang);
                MainController.instance.GamePrepare(MainController.instance.gamePageId);
            }
        }
        //IntroScene
        if (mSceneName == "IntroScene"){
            if(btnId == 2)Application.OpenURL("http://selrelia.com");
            else if(btnId == 3)Application.OpenURL("http://www.soundimage.org");
            else if (btnId == 13) {
                Application.OpenURL(GlobalGameHelper.MarketUrl());
            }
        }
        //StickScene
        if (mSceneName == "StickScene"){
            // Sticker buttons above 98 act only while the panel isn't scrolling. 100 and up select
            // the sticker shown and load MainScene. 99 buys it for 100 coins, or for btnSubId when
            // above 5, appending the id and a comma to StickUnlocked.
            if(btnId > 98 && StickSceneController.instance.stickPanelMaker.mouseMoveSpeedNow <= 0){
                SoundManager.instance.PlaySound(SoundManager.instance.hitButton, false, true, 1f);

                int mStickId = StickSceneController.instance.DrawPanelsGetStickId();
                
                int mStickPrice = 100;
                if(btnId > 99){
                    PlayerPrefs.SetInt("StickId", mStickId);
                    SceneManager.LoadScene("MainScene");
                    
                }else{
                    if(btnSubId > 5)mStickPrice = btnSubId;
                    if(GlobalHelper.GetCoins() >= mStickPrice){
                        StickSceneController.instance.AddCoin(-mStickPrice);
                        StickSceneController.instance.stickUnlocked += mStickId + ",";
                        PlayerPrefs.SetString("StickUnlocked", StickSceneController.instance.stickUnlocked);
                        StickSceneController.instance.ShowBigBtn(1);
                        GlobalGameHelper.GameDataBackUp();
                    }else{
                        StickSceneController.instance.ShowMsg(0);
                    }
                }
            }else if(btnId == 10){
                // Disabled and dimmed to quarter alpha before video 0 is requested, so it can't be
                // tapped twice.
                GetComponent<Button>().enabled = false;
                GetComponent<Button>().transform.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 0.25f);
                GlobalHelper.AdShowVideo(0);
            }
        }
        //StoreScene
        if (mSceneName == "StoreScene"){
            // Product buttons purchase only after StoreCheckCanBuy passes. That check shows its
            // own error, and the button pulses while the purchase runs.
            if(btnJumpPage >= 100){
                int bid = btnJumpPage - 100;
                var mBuyId = bid.ToString();
                if(StoreCheckCanBuy(mBuyId)){
                    var mTrans = GetComponent<Image>();
                    KillBtnSequence();
                    btnSequence = DOTween.Sequence();
                    btnSequence.Append(mTrans.DOFade(0.5f, 0.5f));
                    btnSequence.Append(mTrans.DOFade(1, 0.5f));
                    btnSequence.SetLoops(-1);
                    GlobalStoreHelper.mController.InitiatePurchase(mBuyId);
                }
            }else if(btnId == 1){//recovery
                // Pulses while restoring, with results reported to OnTransactionsRestored.
                var mTrans = GetComponent<Image>();
                KillBtnSequence();
                btnSequence = DOTween.Sequence();
                btnSequence.Append(mTrans.DOFade(0.5f, 0.5f));
                btnSequence.Append(mTrans.DOFade(1, 0.5f));
                btnSequence.SetLoops(-1);
                GlobalStoreHelper.mAppleExtensions.RestoreTransactions(GlobalStoreHelper.instance.OnTransactionsRestored);
            }else if(btnId == 2){
                GlobalGameHelper.GameDataBackUpRestore();
                StoreSceneCtroller.StoreBuyedImage(gameObject);
            }else if(btnId == 3){
                // Calls GameDataBackUp with 0, 1 and 2, then marks the button as done.
                GlobalGameHelper.GameDataBackUp(0);
                GlobalGameHelper.GameDataBackUp(1);
                GlobalGameHelper.GameDataBackUp(2);
                StoreSceneCtroller.StoreBuyedImage(gameObject);
            }
        }
        //LevelSceneController
        if (mSceneName == "LevelScene"){
            if(btnId == 1){
                LevelSceneController.instance.TogglePanelMaker(0);
            }else if(btnId == 2){
                LevelSceneController.instance.TogglePanelMaker(2);
            }else if(btnId == 10){
                GetComponent<Button>().enabled = false;
                GetComponent<Button>().transform.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 0.25f);
                GlobalHelper.AdShowVideo(0);
            }else if(btnId == 0){
                // btnSoundId is never restored here, so this and every later tap play errorAudio
                // at the end.
                btnSoundId = -1;
            }else if(btnId == 49 || btnId == 59){//解锁开放
                // Unlock buttons do nothing while the map scrolls. If unaffordable they show
                // message 0. Otherwise 49 raises WorldMax, and 59 appends the world to
                // WorldUnlocked, so world 7 turns ",120," into ",120,7,".
                if(LevelSceneController.instance.panelMaker[0].mouseMoveSpeedNow > 0){
                    btnSoundId = 0;
                }else if(LevelSceneController.worldGetPrice(btnSubId) > GlobalHelper.GetCoins()){
                    LevelSceneController.instance.ShowMsg(0);
                }else{
                    PlayerPrefs.SetInt("World", btnSubId);
                    if(btnId == 49){
                        PlayerPrefs.SetInt("WorldMax", btnSubId);
                        GlobalGameHelper.GameDataBackUp(1);
                    }else{
                        PlayerPrefs.SetString("WorldUnlocked", PlayerPrefs.GetString("WorldUnlocked", ",120,") + btnSubId.ToString() + ",");
                        GlobalGameHelper.GameDataBackUp(3);
                        LevelSceneController.instance.worldUnlockedString = PlayerPrefs.GetString("WorldUnlocked", ",120,");
                    }
                    LevelSceneController.instance.AddCoin(-LevelSceneController.worldGetPrice(btnSubId));
                    // DrawPanelMove gets the y offset between the positions before and after the
                    // redraw. Example: 400 before and 0 after moves it by 400.
                    Vector3 mMapPosition0 = LevelSceneController.instance.panelMaker[0].scrollPanel.transform.localPosition;
                    LevelSceneController.instance.DrawPanelMaker(0);
                    Vector3 mMapPosition1 = LevelSceneController.instance.panelMaker[0].scrollPanel.transform.localPosition;
                    LevelSceneController.instance.panelMaker[0].DrawPanelMove(-mMapPosition1.y + mMapPosition0.y);
                }
            }else if(btnId == 50 || btnId == 51){//难度选择->
                // Saves the world. 51 loads MainScene directly, and 50 opens the level panel.
                PlayerPrefs.SetInt("World", btnSubId);
                PlayerPrefs.Save();
                if(btnId == 51){
                    SceneManager.LoadScene("MainScene");
                }else{
                    LevelSceneController.world = btnSubId;
                    LevelSceneController.instance.TogglePanelMaker(1);
                }
            }else if(btnId == 60){//关卡选择->
                // Ignores btnSubId 0 and taps while scrolling. Otherwise it passes world, level,
                // levelMax and play count to LevelDataSet before loading MainScene.
                if(btnSubId == 0 || LevelSceneController.instance.panelMaker[1].mouseMoveSpeedNow > 0){
                    btnSoundId = 0;
                }else{
                    LevelSceneController.level = btnSubId;
                    GlobalHelper.LevelDataSet(LevelSceneController.world, LevelSceneController.level, LevelSceneController.levelMax, LevelSceneController.levelMaxPlayTimes, true);
                    SceneManager.LoadScene("MainScene");
                }
            }
        }
        
        // Set per branch: 2 plays the click at the end, -1 plays an error sound, 0 stays silent
        // for this tap only.
        if(btnSoundId == 2)SoundManager.instance.PlaySound(SoundManager.instance.hitButton, false, true, 1f);
        else if(btnSoundId == -1)SoundManager.instance.PlaySound(SoundManager.instance.errorAudio, false, true, 1f);
        else if(btnSoundId == 0)btnSoundId = mSoundId;
    }

    /// <summary>
    /// Stops all tweens on this transform plus both sequences, so a new pulse starts alone. It is
    /// public so other code can end the pulse.
    /// </summary>
    public void KillBtnSequence(){
        transform.DOKill();
        if(btnSequence != null)btnSequence.Kill();
        if(btnSequences != null)btnSequences.DOKill();
    }

    /// <summary>
    /// Returns true only when the store is initialised (initStatus 1), has a controller and knows
    /// the id. Otherwise it shows the connection error.
    /// </summary>
    bool StoreCheckCanBuy(string mId){
        if(GlobalStoreHelper.initStatus == 1 && GlobalStoreHelper.mController != null && GlobalStoreHelper.mController.products.WithID(mId) != null){
            return true;
        }else{
            GlobalHelper.PopMsgWithTitle("Sorry, Can't connect to store...Please try later.", "Error");
        }
        return false;
    }
}
