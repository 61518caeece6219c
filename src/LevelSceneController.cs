/*
 * Runs a world-and-level selection screen built from two LuckyPanelMaker pagers: index 0 lists
 * worlds and index 1 lists the levels of the chosen world. Start hooks each pager's page-drawing
 * callback, reads saved progress and unlocks from PlayerPrefs, and draws the world pager.
 * TogglePanelMaker rebuilds the target pager and slides both pagers' panels, and a counter blocks
 * a new switch while one is running. The static world, level and limit fields hold the current
 * selection. The page callbacks create buttons and set btnId and btnSubId on each BtnManager. A
 * coin label and a message-panel switcher complete the screen.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class LevelSceneController : MonoBehaviour {

    public List<LuckyPanelMaker> panelMaker = new List<LuckyPanelMaker>();
    public List<GameObject> panelMakerUIMainPanel = new List<GameObject>();
    public Color bgColor;
    public Image bgImage;
    public Text coinText;
    public Text levelText;
    public Color currentItemColor;
    public GameObject worldPanelBtnPrefab;
    public GameObject worldBtnPointPrefab;
    public GameObject worldEndlessPackInfoPrefab;
    public Color[] worldBtnColors;
    public GameObject levelPanelBtnPrefab;
    public LineRenderer linePrefab;
    public Image lineImagePrefab;
    private float lastFrameMousePositionX = 100000;
    private float mouseMovedX = 0;
    /// <summary>
    /// Records which pager is shown: 0 for worlds, 1 for levels.
    /// </summary>
    private int showObjectId = 0;
    public static int worldMax;
    /// <summary>
    /// When true, the world pager lists the endless-pack worlds numbered from 120 instead of the
    /// regular worlds.
    /// </summary>
    private bool isEndlessPack = false;
    /// <summary>
    /// Comma-wrapped list of unlocked endless-pack ids. Searching for ",121," cannot match inside
    /// ",1210,". The default means world 120 starts unlocked.
    /// </summary>
    public string worldUnlockedString;
    public static int world = 0;
    public static int level;
    public static int levelMax;
    public static int levelMaxPlayTimes;
    /// <summary>
    /// Stays 0 until the first world page of the first run is drawn, and drives the pulsing hint on
    /// world 1.
    /// </summary>
    private int levelHelpIsUsed = 0;

    /// <summary>
    /// Charges 30 coins per world number, capped at 200, and a flat 1000 above world 120. For
    /// example, world 5 costs 150, world 7 gives 210 and is capped to 200, world 120 costs 200 and
    /// world 121 costs 1000.
    /// </summary>
    public static int worldGetPrice(int mWorld)
    {
        int ret = 30 * mWorld;
        if(ret > 200)
        {
            ret = 200;
        }

        if (mWorld > 120)
        {
            ret = 1000;
        }
        return ret;
    }

    public static LevelSceneController instance;
    private void Awake()
    {
        // A second controller is destroyed at once; unlike BgStarManager, this one is not kept
        // across scene loads.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        instance = this;

        // Read in Awake so Start can tell whether this is the first run before anything is drawn.
        levelHelpIsUsed =  PlayerPrefs.GetInt("HelpLevelUsed", 0);
    }

    // Use this for initialization
    void Start () {
        GlobalGameHelper.SetCamera(true);
        GlobalHelper.AdHideBannerTry();
        // Passing 0 refreshes the coin label from the stored balance.
        AddCoin(0);
        msgMainPanel.SetActive(false);
        // The callbacks must be set before any MakeMe call, because the pagers draw their pages
        // through them.
        panelMaker[0].DrawPanelsOneAt = WorldDrawPanelAt;
        panelMaker[1].DrawPanelsOneAt = LevelDrawPanelAtList;
        // The first run ever forces the selected world back to 0 and records the flag, so this
        // reset happens once per install; the field turns 1 once the first world page is drawn.
        if (levelHelpIsUsed == 0)
        {
            PlayerPrefs.SetInt("World", 0);
            PlayerPrefs.SetInt("HelpLevelUsed", 1);
        }
       
        worldUnlockedString = PlayerPrefs.GetString("WorldUnlocked", ",120,");
        world = PlayerPrefs.GetInt("World");
        // A saved world above 119 means the last choice was an endless-pack world, so the screen
        // opens on that list.
        isEndlessPack = world > 119;
        DrawPanelMaker(0);
        // Set only after the first draw, so the world 1 hint pulses on that draw alone.
        levelHelpIsUsed = 1;
    }

    /// <summary>
    /// Rebuilds one pager from saved progress: 0 for the world list and 1 for the levels of the
    /// static world. The method sets the item count and the current position, then calls MakeMe.
    /// </summary>
    public void DrawPanelMaker(int mType)
    {
        showObjectId = mType;
        if (mType == 0)
        {
            panelMaker[0].DrawPanelClear();

            world = PlayerPrefs.GetInt("World");
            worldMax = PlayerPrefs.GetInt("WorldMax");
            
            // Endless mode shows 8 slots and positions by offset from 120; a regular saved world
            // is forced to 120. For example, world 123 gives itemNowId 3.
            if (isEndlessPack)
            {
                if (world < 120) world = 120;
                panelMaker[0].itemTotal = 8;
                panelMaker[0].itemNowId = (world - 120);
            }
            else
            {
                // Regular mode shows worlds 0 to worldMax plus one more purchasable slot, capped
                // at maxWorld. For example, worldMax 4 gives 6 items, ids 0 to 5.
                if (world > 119) world = 0;
                panelMaker[0].itemTotal = worldMax + 2;
                if (panelMaker[0].itemTotal > GlobalGameHelper.maxWorld) panelMaker[0].itemTotal = GlobalGameHelper.maxWorld;
                panelMaker[0].itemNowId = world;
            }

            panelMaker[0].updateStatus = true;
            panelMaker[0].MakeMe();
        }
        else if(mType == 1)
        {
            panelMaker[1].DrawPanelClear();

            // Entry 0 is the current level, 1 the highest reached and 2 is stored as
            // levelMaxPlayTimes. The clamps keep 1 ≤ level ≤ levelMax ≤ maxLevel, so a fresh
            // {0,0,n} becomes level 1 and levelMax 1.
            int[] levelDatas = GlobalHelper.LevelDataRead(world);
            if (levelDatas[0] < 1)
            {
                levelDatas[0] = 1;
            }
            if (levelDatas[1] < levelDatas[0])
            {
                levelDatas[1] = levelDatas[0];
            }
            if (levelDatas[1] > GlobalGameHelper.maxLevel) levelDatas[1] = GlobalGameHelper.maxLevel;

            level = levelDatas[0];
            levelMax = levelDatas[1];
            levelMaxPlayTimes = levelDatas[2];
            // Shows world and level zero-padded, for example "03-007" for world 3, level 7.
            levelText.text = string.Format("{0:D2}-{1:D3}", world, level) ;

            // One extra slot shows the next locked level, and itemNowId is zero-based. For
            // example, levelMax 12 gives 13 items, and level 7 gives itemNowId 6.
            panelMaker[1].itemTotal = levelDatas[1] + 1;
            if(panelMaker[1].itemTotal > GlobalGameHelper.maxLevel) panelMaker[1].itemTotal = GlobalGameHelper.maxLevel;
            panelMaker[1].itemNowId = levelDatas[0] - 1;

            panelMaker[1].updateStatus = true;
            panelMaker[1].MakeMe();
        }
    }

    private int togglePanelRunningStatus = 0;
    /// <summary>
    /// Each of the four slide tweens calls this. The counter starts at 2, so it reaches zero after
    /// two completions, and the clamp absorbs the other two.
    /// </summary>
    private void TogglePanelCompleted()
    {
        togglePanelRunningStatus--;
        if (togglePanelRunningStatus < 0)
        {
            togglePanelRunningStatus = 0;
        }
    }
    /// <summary>
    /// Mode 0 shows regular worlds, mode 2 shows endless worlds and mode 1 shows levels. Modes 0
    /// and 2 both draw pager 0, so 2 is mapped to 0 before the slide and the background lookup.
    /// </summary>
    public void TogglePanelMaker(int mType)
    {
        if (togglePanelRunningStatus > 0)
        {
            return;
        }

        togglePanelRunningStatus = 2;

        if (mType == 0)
        {
            panelMaker[0].updateStatus = true;
            panelMaker[1].updateStatus = false;
            world = PlayerPrefs.GetInt("World");
            isEndlessPack = false;
            DrawPanelMaker(0);
        }
        else if (mType == 2)
        {
            panelMaker[0].updateStatus = true;
            panelMaker[1].updateStatus = false;
            world = PlayerPrefs.GetInt("World");
            isEndlessPack = true;
            DrawPanelMaker(0);
        }
        else if (mType == 1)
        {
            world = PlayerPrefs.GetInt("World");
            DrawPanelMaker(1);
            panelMaker[0].updateStatus = false;
        }

        if (mType == 2)
        {
            mType = 0;
        }
        showObjectId = mType;

        float durationTime = 0f;
        // The incoming pager comes first in this order, so in the loop i 0 is always the one being
        // shown.
        int[] panelId = new int[] { 0, 1 };

        if (mType == 1)
        {
            panelId[0] = 1;
            panelId[1] = 0;
        }

        for (int i = 0; i < 2; i++)
        {
            LuckyPanelMaker panelMakerSubClass = panelMaker[panelId[i]];
            // DOKill(false) stops running tweens without snapping them to their end, so the new
            // slide starts from the current position.
            panelMakerSubClass.mainPanel.transform.DOKill(false);

            GameObject panelMakerMainPanel = panelMakerUIMainPanel[panelId[i]];
            panelMakerMainPanel.transform.DOKill(false);

            Vector3 outPos = new Vector3(1536, 0);

            // The incoming panels are snapped to the right at x 1536 and then, like the outgoing
            // ones, moved 1024 left. The old pager leaves as the new one arrives.
            if (i == 0)
            {
                panelMakerSubClass.mainPanel.GetComponent<RectTransform>().anchoredPosition = outPos;
                panelMakerSubClass.mainPanel.transform.DOLocalMoveX(-1024, durationTime).SetRelative().OnComplete(TogglePanelCompleted);

                panelMakerMainPanel.GetComponent<RectTransform>().anchoredPosition = outPos;
                panelMakerMainPanel.transform.DOLocalMoveX(-1024, durationTime).SetRelative().OnComplete(TogglePanelCompleted);
            }
            else
            {
                panelMakerSubClass.mainPanel.transform.DOLocalMoveX(-1024, durationTime).SetRelative().OnComplete(TogglePanelCompleted);

                panelMakerMainPanel.transform.DOLocalMoveX(-1024, durationTime).SetRelative().OnComplete(TogglePanelCompleted);
            }

        }

        bgImage.DOKill(false);
        // Fades the background to the shown pager's colour; after the 2-to-0 mapping, mType is 0
        // or 1 for the three handled modes.
        bgImage.DOColor(panelMaker[mType].bgColor, durationTime);
    }

    /// <summary>
    /// Fills one world page with buttons in two columns, whose text and unlock colours cycle
    /// through six colours by slot.
    /// </summary>
    public void WorldDrawPanelAt(int mPageId, GameObject[] mPanels)
    {
        LuckyPanelMaker panelMaker = this.panelMaker[0];
        GameObject panelItemContent = mPanels[0];

        int pageItemTotal = panelMaker.areaItemTotal;
        int startAtId = mPageId * pageItemTotal;

        for (int i = 0; i < pageItemTotal; i++)
        {
            int thisItemId = i + startAtId;

            // Endless ids are shifted by 118. On page 0, slot 0 (id 118) gets the info panel and
            // is skipped, slot 1 (119) is skipped, and slots 2 to 7 become worlds 120 to 125. Ids
            // past 125 stop the page.
            if (isEndlessPack)
            {
                thisItemId += 118;

                if(thisItemId == 118)
                {
                    GameObject point = Instantiate(worldEndlessPackInfoPrefab);
                    point.transform.SetParent(panelItemContent.transform, false);
                }

                if (thisItemId < 120)
                {
                    continue;
                }
                else if (thisItemId > 125)
                {
                    break;
                }
            }
            else
            {
                if (thisItemId > GlobalGameHelper.maxWorld) break;
            }

            // Even slots sit at x -180 and odd slots at 180. Rows start 150 below the top and step
            // down 350. For example, with height 1400, slot 3 sits at (180, 200).
            Vector3 itemPos = new Vector3((i % 2 == 0) ? -180 : 180, 0);
            itemPos.y = panelMaker.areaPanelHeight / 2 - 150 - Mathf.Floor(i / 2) * 350;
            GameObject panelSubItem = Instantiate(worldPanelBtnPrefab, itemPos, Quaternion.identity);
            panelSubItem.transform.SetParent(panelItemContent.transform, false);

            BtnManager btnManager = panelSubItem.GetComponent<BtnManager>();
            Color itemColor = worldBtnColors[i % 6];
            Text itemText = panelSubItem.transform.Find("Text").GetComponent<Text>();
            Text unlockText = panelSubItem.transform.Find("Unlock").GetComponent<Text>();
            Image unlockedImage = panelSubItem.transform.Find("Unlocked").GetComponent<Image>();

            itemText.color = itemColor;
            unlockedImage.color = itemColor;

            // An id of -1 shows the arcade sprite with no number, and when unlocked it gets btnId
            // 51.
            if (thisItemId == -1)
            {
                itemText.text = string.Empty;

                unlockedImage.transform.localScale = new Vector3(1, 1);
                unlockedImage.sprite = Resources.Load<Sprite>("Xydw/Images/Btn/Btn_Arcade");
            }
            else
            {
                if (isEndlessPack)
                {
                    // The endless label is the id plus a suffix: 3 for world 120, otherwise
                    // (id-120)*2+2. So 121 shows "121.4" and 125 shows "125.12".
                    itemText.text = string.Format("{0}.{1:D}", thisItemId, (thisItemId == 120) ? 3 : ((thisItemId - 120) * 2 + 2));
                }
                else
                {
                    itemText.text = string.Format("{0:D2}", thisItemId);
                }
            }

            // The pulsing fade loops forever on world 1, but only while the first-run flag is
            // still 0.
            if(thisItemId == 1 && levelHelpIsUsed == 0)
            {
                panelSubItem.GetComponent<Image>().DOFade(0.2f, 0.5f).SetLoops(-1);
            }

            // A world is open if its id is at most worldMax, or, in endless mode, if its
            // comma-wrapped id is in the unlock list. An open world carries its id as btnSubId,
            // and the saved world is darkened.
            if (thisItemId <= worldMax || (isEndlessPack && worldUnlockedString.IndexOf("," + thisItemId.ToString() + ",") > -1))
            {
                btnManager.btnSubId = thisItemId;

                if (thisItemId == world)
                {
                    panelSubItem.GetComponent<Image>().color = new Color(0, 0, 0, 0.30f);
                }

                if (thisItemId == -1)
                {
                    btnManager.btnId = 51;
                }
                else
                {
                    unlockedImage.transform.localScale = new Vector3(1, 1);
                }
            }
            else
            {
                // A locked world becomes a buy button showing its price if it is the next regular
                // world (btnId 49) or any endless world (btnId 59). Any other locked world is
                // disabled and shows a lock. For example, with worldMax 4, world 5 shows 150 and
                // world 6 is locked.
                if (thisItemId == worldMax + 1 || isEndlessPack)
                {
                    btnManager.btnId = isEndlessPack ? 59 : 49;
                    btnManager.btnSubId = thisItemId;
                    unlockText.transform.localScale = new Vector3(1, 1);
                    unlockText.text = worldGetPrice(thisItemId).ToString();
                }
                else
                {
                    btnManager.btnId = 0;
                    btnManager.btnSelf.enabled = false;
                    panelSubItem.transform.Find("Locked").localScale = new Vector3(1, 1);
                }
            }

        }
    }

    /// <summary>
    /// Fills one level page as a grid of 160-pixel cells with 20-pixel gaps. Level ids are 1-based,
    /// so page p starts at p × areaItemTotal + 1.
    /// </summary>
    public void LevelDrawPanelAtList(int mPageId, GameObject[] mPanels)
    {
        LuckyPanelMaker panelMaker = this.panelMaker[1];
        GameObject panelItemContent = mPanels[0];

        float mHeight = panelMaker.areaPanelHeight;
        float mHeightHalf = mHeight / 2;

        int pageItemTotal = panelMaker.areaItemTotal;
        int startAtId = mPageId * pageItemTotal;

        //Row & Col
        int col = 4;
        float colSpaceX = 20;
        float colWidth = 160;
        // With 4 columns, this is -(640+60)/2 + 80 = -270, so the columns sit at -270, -90, 90 and
        // 270.
        float colFirstX = -(colWidth * col + (col - 1) * colSpaceX) / 2 + (colWidth / 2);

        int row = 5;
        float rowSpaceY = 20;
        float rowHeight = 160;
        // The first row's centre is half a cell plus 50 below the top. For example, height 1200
        // gives 470, and rows step down 180.
        float rowFirstY = mHeightHalf - rowHeight / 2 - 50;
        for (int i = 0; i < pageItemTotal; i++)
        {
            int thisItemId = i + startAtId + 1;
            if(thisItemId > GlobalGameHelper.maxLevel)
            {
                break;
            }

            int colId = i % col;
            int rowId = Mathf.FloorToInt(i / col);

            float thePosX = colFirstX + (colWidth + colSpaceX) * colId;
            float thePosY = rowFirstY - (rowHeight + rowSpaceY) * rowId;

            Vector3 itemPos = new Vector3(thePosX, thePosY);
            GameObject panelSubItem = Instantiate(levelPanelBtnPrefab, itemPos, Quaternion.identity);
            panelSubItem.transform.SetParent(panelItemContent.transform, false);

            BtnManager btnManager = panelSubItem.GetComponent<BtnManager>();
            // Levels up to levelMax are playable and the current one is tinted. Any later level is
            // disabled, its number is hidden by zero scale, and a lock is shown.
            if (thisItemId <= levelMax)
            {
                btnManager.btnSubId = thisItemId;
                panelSubItem.transform.Find("Text").GetComponent<Text>().text = thisItemId.ToString();
                if (thisItemId == level)
                {
                    panelSubItem.GetComponent<Image>().color = currentItemColor;
                }
            }
            else
            {
                btnManager.btnId = 0;
                btnManager.btnSelf.enabled = false;
                panelSubItem.transform.Find("Text").localScale = new Vector3(0, 0);
                panelSubItem.transform.Find("Locked").localScale = new Vector3(1, 1);
            }
        }
    }

    /// <summary>
    /// Lays out a level page along a three-segment zigzag path instead of a grid. The path comes
    /// from hashes of the world, page and luckyHash, so the same page always redraws the same path.
    /// </summary>
    public void LevelDrawPanelAt(int mPageId, GameObject[] mPanels)
    {
        LuckyPanelMaker panelMaker = this.panelMaker[1];
        GameObject panelItemContent = mPanels[0];

        float mHeight = panelMaker.areaPanelHeight;
        float mHeightHalf = mHeight / 2;

        string seedString = string.Format("LevelDrawPanelAt World {0}, Page {1}, Hash {2}", world, mPageId, GlobalGameHelper.luckyHash);
        Color lineColor = Color.white;
        // The hash parity picks the side of the first bend: -1 for even values, +1 for odd.
        int isOdd = (int)(GlobalHelper.RandomXXHashGetCode(seedString + " direction") % 2);
        if (isOdd == 0)
        {
            isOdd = -1;
        }

        int pointTotal = 4;

        float startPointX = 0;
        float startPointY = -100;

        Vector2[] pointsV2 = new Vector2[pointTotal];

        // The path runs from (0,-100) to the point directly above it by the panel height.
        pointsV2[0] = new Vector2(startPointX, startPointY);
        pointsV2[pointTotal-1] = new Vector2(startPointX, startPointY + mHeight);

        int XAreaTotal = 400;

        int xAreaTotalHalf = 0;
        for (int i = 0; i < pointTotal - 2; i++)
        {
            // The side flips for the second interior point, so the two bends fall on opposite
            // sides.
            if (i % 2 == 1)
            {
                isOdd *= -1;
            }

            string seedPos = seedString + "Pos " + i;
            
            // The x offset is drawn from [xAreaTotalHalf, 400). If the first offset is under 200,
            // the second starts at 200 minus it. For example, a first offset of 50 limits the
            // second to [150, 400), keeping the bends at least 200 apart.
            int px = (int)(GlobalHelper.RandomXXHashGetCode(seedPos) % (ulong)(XAreaTotal - xAreaTotalHalf)) + xAreaTotalHalf;

            // The y value is the hash mod 300, plus 100, plus 300 per point, giving 100–399 for
            // the first bend and 400–699 for the second.
            int py = (int)((GlobalHelper.RandomXXHashGetCode(seedPos) % 300) + startPointY) + 200 + i * 300;

            if (i % 2 == 0 && px < XAreaTotal / 2)
            {
                xAreaTotalHalf = XAreaTotal / 2 - px;
            }

            pointsV2[i + 1] = new Vector2(startPointX + px* isOdd, py);
        }
        Color lineColorFrom = lineColor;

        float[] lineLength = new float[pointTotal - 1];
        float lineLengthTotal = 0;
        float[] lineAngleSinValue = new float[pointTotal - 1];
        float[] lineAngleCosValue = new float[pointTotal - 1];
        float[] rotationValue = new float[pointTotal - 1];
        // Each segment is an image stretched to the segment length, pivoted on its left-middle,
        // placed at the segment start and rotated by the atan2 angle. Its sine and cosine are
        // cached for placing buttons.
        for (int i = 0; i < pointTotal - 1; i++)
        {
            Image linePrefab = Instantiate(lineImagePrefab);
            linePrefab.transform.SetParent(mPanels[1].transform, false);
            RectTransform lineRecTransform = linePrefab.GetComponent<RectTransform>();

            Vector2 fromV2 = pointsV2[i + 1];
            Vector2 toV2 = pointsV2[i ];

            Vector3 dis3 = fromV2 - toV2;

            lineLength[i] = dis3.magnitude;
            lineLengthTotal += lineLength[i];

            lineRecTransform.sizeDelta = new Vector2(lineLength[i], lineRecTransform.sizeDelta.y);
            lineRecTransform.pivot = new Vector2(0, 0.5f);
            lineRecTransform.localPosition = toV2;

            rotationValue[i] = Mathf.Atan2(dis3.y, dis3.x);
            lineRecTransform.localRotation = Quaternion.Euler(0, 0, (rotationValue[i] * Mathf.Rad2Deg));

            lineAngleSinValue[i] = Mathf.Sin(rotationValue[i]);
            lineAngleCosValue[i] = Mathf.Cos(rotationValue[i]);

            linePrefab.color = lineColorFrom;
        }

        // Spacing the buttons at total length divided by items per page spreads them evenly along
        // the path.
        float playItemDis = lineLengthTotal / panelMaker.areaItemTotal;
        int pointId = 0;
        float pointDis = 0;

        int pageItemTotal = panelMaker.areaItemTotal;
        int startAtId = mPageId * pageItemTotal;
        for (int i = 0; i < pageItemTotal; i++) {

            int thisItemId = i + startAtId + 1;
            
            // A button sits pointDis along the current segment's direction from that segment's
            // start point.
            float thePosX = pointDis * lineAngleCosValue[pointId] + pointsV2[pointId].x;
            float thePosY = pointDis * lineAngleSinValue[pointId] + pointsV2[pointId].y;

            // The last button of the last page is pinned to the path end.
            if (i == pageItemTotal - 1 && mPageId == panelMaker.areaTotal-1)
            {
                pointId = pointTotal - 2;
                thePosX = pointsV2[pointTotal - 1].x;
                thePosY = pointsV2[pointTotal - 1].y;
            }

            // Subtracting half the height moves path coordinates into the panel's centred space.
            // Each button is then turned to its segment's angle minus 90 degrees.
            Vector3 itemPos = new Vector3(thePosX, thePosY - mHeightHalf);
            GameObject panelSubItem = Instantiate(levelPanelBtnPrefab, itemPos, Quaternion.identity);
            panelSubItem.transform.SetParent(panelItemContent.transform, false);

            RectTransform panelSubItemRectTransform = panelSubItem.GetComponent<RectTransform>();

            panelSubItemRectTransform.anchoredPosition = itemPos;
            panelSubItemRectTransform.localRotation = Quaternion.Euler(0, 0, rotationValue[pointId] * Mathf.Rad2Deg - 90);

            BtnManager btnManager = panelSubItem.GetComponent<BtnManager>();
            if (thisItemId <= levelMax)
            {
                btnManager.btnSubId = thisItemId;
                panelSubItem.transform.Find("Text").GetComponent<Text>().text = thisItemId.ToString();
                if (thisItemId == level)
                {
                    panelSubItem.GetComponent<Image>().color = currentItemColor;
                }
            }
            else
            {
                btnManager.btnId = 0;
                btnManager.btnSelf.enabled = false;
                panelSubItem.transform.Find("Text").localScale = new Vector3(0, 0);
                panelSubItem.transform.Find("Locked").localScale = new Vector3(1, 1);
            }

            // When the next step passes the segment end, the overflow carries into the next
            // segment and skips any segment shorter than it. For example, with lengths 300 and
            // 500, spacing 120 and pointDis 240, the step gives 360, which leaves 60 on segment 1.
            if (pointDis + playItemDis > lineLength[pointId])
            {
                pointDis = pointDis + playItemDis - lineLength[pointId];
                pointId++;
                if (pointId > pointTotal - 1)
                {
                    pointId = pointTotal - 1;
                }else
                {
                    while (pointId < pointTotal - 1 && pointDis > lineLength[pointId])
                    {
                        pointDis -= lineLength[pointId];
                        pointId++;

                        if(pointId >= pointTotal - 1)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                pointDis += playItemDis;
            }
        }
    }
    // Update is called once per frame
    void Update () {
        Input.GetMouseButton(0);
	}

    /// <summary>
    /// Adds through GlobalHelper and then shows the stored balance padded to four digits, for
    /// example 75 as "0075".
    /// </summary>
    public void AddCoin(int mAddCoinTotal)
    {
        GlobalHelper.AddCoins(mAddCoinTotal);
        coinText.text = string.Format("{0:D4}", GlobalHelper.GetCoins());
    }



    public GameObject msgMainPanel;
    public List<GameObject> msgPanels = new List<GameObject>();

    /// <summary>
    /// Shows the overlay with only the panel at index mType active; an index with no panel hides
    /// them all. On panel 0, the video button works at full opacity only when an ad video is ready,
    /// and otherwise it is disabled and dimmed to 25% alpha.
    /// </summary>
    public void ShowMsg(int mType)
    {
        msgMainPanel.SetActive(true);
        msgMainPanel.transform.localScale = new Vector3(1, 1, 1);
        for(int i=0;i < msgPanels.Count; i++)
        {
            if(i == mType)
            {
                msgPanels[i].SetActive(true);
                msgPanels[i].transform.localScale = new Vector3(1, 1, 1);

                if(i == 0)
                {
                    Transform videoBtn = msgPanels[i].transform.Find("VideoBtn");
                    if (!GlobalHelper.AdVideoReady())
                    {
                        videoBtn.GetComponent<Button>().enabled = false;
                        videoBtn.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 0.25f);
                    }else
                    {
                        videoBtn.GetComponent<Button>().enabled = true;
                        videoBtn.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    }
                }
            }else
            {
                msgPanels[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only the overlay is hidden. The child panels keep their states, and the next ShowMsg resets
    /// them.
    /// </summary>
    public void HideMsg(){
        msgMainPanel.SetActive(false);
    }
}
