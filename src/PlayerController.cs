/*
 * Runs a block-rolling puzzle on a 6 by 6 grid. GameStart clears the board and rebuilds the walls
 * from the level seed. GameDrawMap places pairs of blocks and random-walks them, GameDrawFindLevel
 * searches for a start position and hint list, and GameDrawFindLevelStart and GameDrawMapStart lay
 * that out, restore any saved position and drop the blocks in. In play, Update turns a swipe into
 * one of four directions, GameDrawMove rolls every free block one tile, and the roll callbacks
 * reach GameDrawRollStatus, which checks for a win, advances the help or saves. tileData and
 * blockData must agree on every block's tile, only rollingStatus 0 accepts swipes, and progress
 * lives in PlayerPrefs and a hashed per-world save file.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using System.Collections.Generic;
using System;
using DG.Tweening;

/// <summary>
/// The first controller to wake is kept in the static instance field; level, world, target and play
/// counts are static fields, so they keep their values across GameStart calls and are readable
/// without a reference to the object.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static int hintPrice = 10;

    public static PlayerController instance;

    /// <summary>
    /// 0 is the single-player level game; any value above 0 takes the branches that consult
    /// PlayerP2PNet for status and game over.
    /// </summary>
    public int gameMode;
    private int gameDrawMapId;
    public string gameMode0Hash = string.Empty;

    public Text scoreTxt;
    public Text levelTxt;

    public Camera gameCameraMain;

    public float rollingSpeed = 0.25f;
    /// <summary>
    /// Number of blocks that GameDrawMove moved on its last call. With animation, each finished
    /// roll decrements it in GameDrawMoveCallBack and the last one hands control to
    /// GameDrawRollStatus(0).
    /// </summary>
    int rollingTotal;   //	Rolling Total

    //	0 idle
    //	1 rolling
    public int rollingStatus;
    /// <summary>
    /// Seconds until the next move sound, and the number of sounds still queued; an animated
    /// GameDrawMove queues one sound after rollingSpeed seconds and Update counts both down.
    /// </summary>
    float rollingSoundTimer;
    int rollingSoundTotal;

    public GameObject borderPrefab;
    public GameObject dicePrefab;
    public Material[] diceMaterial;
    //	block width
    public float diceWidth;
    /// <summary>
    /// Half of diceWidth, set in Start; used for wall offsets and as the x shift that places a
    /// block on its tile.
    /// </summary>
    float diceWidth2;
    /// <summary>
    /// Added to a tile's position to place a block on it; only x is shifted, by half a tile.
    /// </summary>
    Vector3 dicePosOffset;

    /// <summary>
    /// Maps a quarter-turn string "x,y,z", each part 0 to 3, to a face id 0 to 5. Filled in Start
    /// and read by GameDrawCheckMatch with the result of GetFaceId as key.
    /// </summary>
    Hashtable rollAngleToFaceData = new Hashtable();
    /// <summary>
    /// Six lists of Euler angles in degrees, one per face id. Group i holds exactly the
    /// quarter-turn triples that rollAngleToFaceData maps to face i, so any entry of group i gives
    /// that face; all 64 triples appear once across the groups.
    /// </summary>
    Vector3[][] rollFaceAngleData = new Vector3[6][];
    /// <summary>
    /// Quarter-turn vector for each of the 64 orientation ids, laid out as id = x*16 + y*4 + z; for
    /// example id 27 is (1,2,3).
    /// </summary>
    Vector3[] rollFaceAngleIdsData = new Vector3[64];
    /// <summary>
    /// Reverse lookup of rollFaceAngleIdsData: "1,2,3" gives 27. Keys only exist for parts 0 to 3,
    /// which is why degrees pass through GameDrawFindLevelParseAngle before a lookup.
    /// </summary>
    Hashtable rollFaceAngleIdsFromString = new Hashtable();
    /// <summary>
    /// The 36 tiles in row-major order, id = row*6 + column; each holds its block or null and four
    /// wall flags.
    /// </summary>
    PuzzleTileInfo[] tileData = new PuzzleTileInfo[36];
    List<PuzzleBlockInfo> blockData = new List<PuzzleBlockInfo>();

    /// <summary>
    /// Copy of each tile's block taken at the start of GameDrawMove; a tile is used as a move
    /// source only if it held a block in this copy.
    /// </summary>
    PuzzleBlockInfo[] tileOldBlockData = new PuzzleBlockInfo[36];
    int tileSelectId = -1;
    int tileSelectHintId = -1;

    int tileTotal = 36;//number of block
    int tileColsTotal = 6;//horizontal puzzle block
    int tileRowsTotal = 6;//vertical
    /// <summary>
    /// Tiles outside the last row and last column, 25 of the 36; a wall on border 0 or 1 of one of
    /// these always lies between two grid tiles, which GameDrawMove reads.
    /// </summary>
    List<int> tileCanAddBorderIds = new List<int>();
    /// <summary>
    /// Offsets from a tile's position to the middle of each edge, by border index: 0 the far z
    /// edge, 1 the far x edge, 2 the near z edge, 3 the near x edge.
    /// </summary>
    Vector3[] tileBorderPos = new Vector3[4];
    /// <summary>
    /// Solution directions 0 to 3 for the current level, in play order; the help finger and the
    /// help-mode swipe filter follow them one step at a time.
    /// </summary>
    List<int> rollHintStep = new List<int>();
    int rollFindLevelType = 1;//1 = find, 2 = load
    string rollFindLevelData = string.Empty;

    /// <summary>
    /// Time when drawing began; GameDrawMapStart pads the loading phase to at least one second
    /// measured from here.
    /// </summary>
    float rollFindLevelStartTime;

    public GameObject rollFindLevelLoading;

    //	Color Theme
    public Color[] blockColors;

    Texture[] blockTexture = new Texture[5];

    int blockTextureType;

    /// <summary>
    /// Score that wins the level: 20 + level in a world of 0 or more, 0 for a negative world, where
    /// the score text shows the running score instead of the points left.
    /// </summary>
    public static int levelTarget;
    public static int level;
    public static int levelMax;
    public static int world;
    /// <summary>
    /// Times the highest reached level has been started; GameStart feeds it into the continue
    /// allowance and a win onto a new highest level stores it as 0.
    /// </summary>
    public static int levelMaxPlayTimes;
    public string levelSeeds = string.Empty;
    /// <summary>
    /// 1 when the level ends as won, 0 otherwise; GameOver reads it for sound, progress and the
    /// continue offer.
    /// </summary>
    public int gameOverType;

    public Text hintTotalText;

    public GameObject hintStorePanel;

    public Image hintCoinBar;
    public Image hintVideoBar;
    public Image hintStoreBar;

    public Button hintBtn;
    Vector2 hintBtnStartPos;

    /// <summary>
    /// Set to 1 once the help runs for this level and saved with the position, so a restored save
    /// on the same level resumes the help instead of the block layout.
    /// </summary>
    public static int hintIsUsed;

    public GameObject bgPanel0;
    public GameObject bgPanel1;
    public GameObject groundParent;

    float bgColorTime;

    public bool helpIsShowing;
    int helpStep;
    public Image helpFinger;
    public Text helpText;
    float helpStepOneMover;
    GameObject helpStepMark;
    /// <summary>
    /// Path of the per-world save file holding the current position, set in GameGetLevelData.
    /// </summary>
    string gameSaveDataPath;

    /// <summary>
    /// Stored stick id; -1 asks GameGetStickId to pick one from the unlocked list on each game.
    /// </summary>
    int stickId;
    /// <summary>
    /// -2 until the first GameStart, which forces a stick pick because it is below -1.
    /// </summary>
    int stickLastId = -2;
    public int stickNowId;
    /// <summary>
    /// Pieces of the comma-wrapped unlocked list; ",0,3," splits into "", "0", "3", "", so real ids
    /// sit at indices 1 to Length-2.
    /// </summary>
    string[] stickIdArray;
    /// <summary>
    /// Shuffled indices into stickIdArray; stickRandomId below is the position reached in it, and
    /// -1 forces a fresh shuffle.
    /// </summary>
    int[] stickRandomArray;

    string stickUnlocked = string.Empty;
    int stickRandomId = -1;

    /// <summary>
    /// Score points needed per extra continue; the 10000 default set in GameStart keeps the score
    /// from adding any.
    /// </summary>
    private float gameContinueTotalRate;
    /// <summary>
    /// Cap on gameContinueTotal: 1 + level/30, plus one for every ten starts of the level, computed
    /// in GameStart.
    /// </summary>
    private int gameContinueTotalMax = 1;
    private float gamePowerUpMaxTime = 10f;
    /// <summary>
    /// Screen position where the current drag began; an x of -1000 or less means no drag is being
    /// tracked.
    /// </summary>
    private Vector3 mouseLastMovePos = new Vector3(-1000f, 0f, 0f);
    /// <summary>
    /// Continues earned in this game; GameOver offers one only while this exceeds
    /// gameContinueTotalNow.
    /// </summary>
    public float gameContinueTotal
    {
        private set;
        get;
    }
    /// <summary>
    /// Continues already used in this game; GameRestart adds one each time.
    /// </summary>
    public float gameContinueTotalNow
    {
        private set;
        get;
    }

    /// <summary>
    /// Last level started and how many times in a row it was started; static, so the count survives
    /// between GameStart calls and feeds the allowance for levels below the highest.
    /// </summary>
    private static int gameContinueLastLevel = -1;
    private static int gameContinueLastLevelPlayTimes;

    /// <summary>
    /// Keeps the first controller; any later one destroys its own object at once, so instance never
    /// switches to a newer copy.
    /// </summary>
    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
        }
        else {
            instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The background takes the shared colour chosen by GlobalGameHelper.colorId.
        bgPanel0.GetComponent<Image>().color = GlobalGameHelper.instance.colors[GlobalGameHelper.colorId];
        hintStorePanel.transform.localScale = new Vector3(1f, 1f, 1f);
        hintStorePanel.gameObject.SetActive(false);
        hintBtnStartPos = hintBtn.transform.localPosition;

        GameGetLevelData();

        // The default ",0," unlocks id 0 only; splitting keeps the empty pieces at both ends.
        stickUnlocked = PlayerPrefs.GetString("StickUnlocked", ",0,");
        stickIdArray = stickUnlocked.Split(',');

        // Every score change from ScoreManager now arrives in GameScoreUpdated.
        ScoreManager.ScoreUpdated = GameScoreUpdated;

        // The derived sizes must exist before tile, wall and block positions are computed below.
        diceWidth2 = diceWidth / 2;
        tileBorderPos[0] = new Vector3(diceWidth2, 0, diceWidth);
        tileBorderPos[1] = new Vector3(diceWidth, 0, diceWidth2);
        tileBorderPos[2] = new Vector3(diceWidth2, 0, 0);
        tileBorderPos[3] = new Vector3(0, 0, diceWidth2);

        dicePosOffset = new Vector3(diceWidth2, 0, 0);

        // Tile i sits at column i % 6 and row i / 6; tile 13 is column 1, row 2, at x = -1.5 +
        // diceWidth and z = -1.5 + 2 * diceWidth.
        for (int i = 0; i < tileTotal; i++)
        {
            tileData[i] = new PuzzleTileInfo();
            tileData[i].tileId = i;
            int tx = i % tileColsTotal;
            int ty = Mathf.FloorToInt(i / tileColsTotal);
            tileData[i].pos = new Vector3(-1.5f + (tx) * diceWidth, 0, -1.5f + (ty) * diceWidth);

            if (ty < tileRowsTotal - 1 && tx < tileColsTotal - 1)
            {
                tileCanAddBorderIds.Add(i);
            }
        }

        // Each entry is "x,y,z|f": Substring(0,5) takes the five-character key and Substring(6,1)
        // the single face digit, so both parts must keep exactly that length; "1,2,3|0" stores key
        // "1,2,3" with face 0.
        string[] tAngleFaces = "0,0,0|5;0,0,1|4;0,0,2|2;0,0,3|3;0,1,0|5;0,1,1|4;0,1,2|2;0,1,3|3;0,2,0|5;0,2,1|4;0,2,2|2;0,2,3|3;0,3,0|5;0,3,1|4;0,3,2|2;0,3,3|3;1,0,0|0;1,0,1|0;1,0,2|0;1,0,3|0;1,1,0|0;1,1,1|0;1,1,2|0;1,1,3|0;1,2,0|0;1,2,1|0;1,2,2|0;1,2,3|0;1,3,0|0;1,3,1|0;1,3,2|0;1,3,3|0;2,0,0|2;2,0,1|3;2,0,2|5;2,0,3|4;2,1,0|2;2,1,1|3;2,1,2|5;2,1,3|4;2,2,0|2;2,2,1|3;2,2,2|5;2,2,3|4;2,3,0|2;2,3,1|3;2,3,2|5;2,3,3|4;3,0,0|1;3,0,1|1;3,0,2|1;3,0,3|1;3,1,0|1;3,1,1|1;3,1,2|1;3,1,3|1;3,2,0|1;3,2,1|1;3,2,2|1;3,2,3|1;3,3,0|1;3,3,1|1;3,3,2|1;3,3,3|1".Split(';');
        for (int i = 0; i < tAngleFaces.Length; i++)
        {
            rollAngleToFaceData[tAngleFaces[i].Substring(0, 5)] = int.Parse(tAngleFaces[i].Substring(6, 1));
        }

        // Six ';' groups, one per face id in order, each a '|' list of quarter-turn triples; each
        // triple is scaled by 90 into degrees, so "1,0,3" becomes (90,0,270).
        string[] tFaceAngleGroups = "1,0,0|1,0,1|1,0,2|1,0,3|1,1,0|1,1,1|1,1,2|1,1,3|1,2,0|1,2,1|1,2,2|1,2,3|1,3,0|1,3,1|1,3,2|1,3,3;3,0,0|3,0,1|3,0,2|3,0,3|3,1,0|3,1,1|3,1,2|3,1,3|3,2,0|3,2,1|3,2,2|3,2,3|3,3,0|3,3,1|3,3,2|3,3,3;0,0,2|0,1,2|0,2,2|0,3,2|2,0,0|2,1,0|2,2,0|2,3,0;0,0,3|0,1,3|0,2,3|0,3,3|2,0,1|2,1,1|2,2,1|2,3,1;0,0,1|0,1,1|0,2,1|0,3,1|2,0,3|2,1,3|2,2,3|2,3,3;0,0,0|0,1,0|0,2,0|0,3,0|2,0,2|2,1,2|2,2,2|2,3,2".Split(';');
        for (int i = 0; i < tFaceAngleGroups.Length; i++)
        {
            string[] tFaceAngles = tFaceAngleGroups[i].Split('|');
            rollFaceAngleData[i] = new Vector3[tFaceAngles.Length];
            for (int j = 0; j < tFaceAngles.Length; j++)
            {
                string[] tQuarterTurns = tFaceAngles[j].Split(',');
                rollFaceAngleData[i][j] = new Vector3(int.Parse(tQuarterTurns[0]), int.Parse(tQuarterTurns[1]), int.Parse(tQuarterTurns[2])) * 90f;
            }
        }

        // Fills both directions of the id table in one pass, so an id and its string always
        // describe the same triple.
        int tId = 0;
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                for (int k = 0; k < 4; k++)
                {
                    rollFaceAngleIdsData[tId] = new Vector3(i, j, k);
                    rollFaceAngleIdsFromString[string.Format("{0},{1},{2}", i, j, k)] = tId;
                    tId++;
                }
            }
        }

        // From the third play on, MainController is asked for message 1 while PromoEndlessPackage
        // is still below 1; GameGetLevelData sets that flag once world 120 is reached.
        if (GlobalHelper.GetPlayTimes() > 2 && PlayerPrefs.GetInt("PromoEndlessPackage") < 1)
        {
            MainController.instance.GameShowMsg(1, string.Empty, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Receives every score change: shows the points left to the target, grows the continue
    /// allowance from the score, and ends the game as won when the target is reached. Example:
    /// target 80, rate 9.5, cap 5; a score of 15 gives 1 + floor(10 / 9.5) = 2 continues.
    /// </summary>
    void GameScoreUpdated(int mScore)
    {
        // A score of 10 or more resets the allowance to one before the bonus below is added, so
        // the bonus is recomputed from the score on each call rather than stacked.
        if (mScore >= 10){
            gameContinueTotal = 1;
        }

        if (scoreTxt)
        {
            if (levelTarget > 0)
            {
                scoreTxt.text = (levelTarget - ScoreManager.instance.Score).ToString();

                if (gameContinueTotal >= 1)
                {
                    // This is float division; with the default rate of 10000 the bonus stays 0 for
                    // any score below 10005.
                    int tRate = Mathf.FloorToInt((mScore - 5) / gameContinueTotalRate);
                    if (tRate > 0){
                        gameContinueTotal += tRate;
                    }
                    if (gameContinueTotal > gameContinueTotalMax)
                    {
                        gameContinueTotal = gameContinueTotalMax;
                    }
                }
            }
            else {
                scoreTxt.text = mScore.ToString();
            }

            // Reaching the target wins even if the blocks are not all matched.
            if (levelTarget > 0 && mScore >= levelTarget)
            {
                gameOverType = 1;
                StartCoroutine(GameOver());
            }
        }
    }

    /// <summary>
    /// Loads world and level progress into the static fields and builds levelSeeds, the string from
    /// which every seeded choice for the level is derived.
    /// </summary>
    public void GameGetLevelData()
    {
        world = PlayerPrefs.GetInt("World", 0);
        // On the very first play in world 0 the stored world becomes 120; the world read above is
        // unchanged, so the new value is seen on the next call.
        if (GlobalHelper.GetPlayTimes() < 1 && world == 0)
        {
            PlayerPrefs.SetInt("World", 120);
            PlayerPrefs.Save();
        }

        // Reaching world 120 sets the flag that stops the message shown from Start.
        if (world == 120 && PlayerPrefs.GetInt("PromoEndlessPackage") < 1)
        {
            PlayerPrefs.SetInt("PromoEndlessPackage", 1);
            PlayerPrefs.Save();
        }

        gameSaveDataPath = Application.persistentDataPath + "/LevelWorld_" + world.ToString() + ".txt";

        // The three values are read as current level, highest level and starts of the highest
        // level.
        int[] tLevelData = GlobalHelper.LevelDataRead(world);
        level = tLevelData[0];
        levelMax = tLevelData[1];
        levelMaxPlayTimes = tLevelData[2];

        // Clamped to 1 through maxLevel, so a stored 0 becomes 1.
        if (level < 1)
        {
            level = 1;
        }
        else if (level > GlobalGameHelper.maxLevel)
        {
            level = GlobalGameHelper.maxLevel;
        }

        // Includes luckyHash, so a world and level give the same board only while luckyHash stays
        // the same.
        levelSeeds = string.Format("world: {0}, level {1}, packId {2} ", world, level, GlobalGameHelper.luckyHash);
    }

    /// <summary>
    /// A coin continue needs at least two unlocked stick ids, that is more than three pieces such
    /// as ",0,4,", and at least one coinUnit of coins.
    /// </summary>
    public bool GameContinueCanUseCoin()
    {
        if (stickIdArray.Length > 3 && GlobalHelper.GetCoins() >= GlobalGameHelper.coinUnit())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the stick to use: the stored id, or for -1 the next entry of a shuffled list of
    /// unlocked ids, reshuffled when the position reaches the last slot.
    /// </summary>
    public int GameGetStickId()
    {
        stickId = PlayerPrefs.GetInt("StickId", 0);

        if (stickId == -1)
        {
            if (stickUnlocked != string.Empty)
            {
                // Fewer than three pieces hold no id between the wrapping commas, so the choice
                // falls back to 0 and is stored.
                if (stickIdArray.Length < 3)
                {
                    stickNowId = stickId = 0;
                    PlayerPrefs.SetInt("StickId", 0);
                    PlayerPrefs.Save();
                }
                else {
                    // RandomGetArray receives the index range 1 to Length-2, which excludes the
                    // empty end pieces of stickIdArray.
                    if (stickRandomId < 0 || stickRandomId >= stickRandomArray.Length - 1)
                    {
                        stickRandomArray = GlobalHelper.RandomGetArray(1, stickIdArray.Length - 2, stickIdArray.Length - 2);
                        stickRandomId = 0;
                    }
                    else
                    {
                        stickRandomId++;
                    }
                    stickNowId = int.Parse(stickIdArray[stickRandomArray[stickRandomId]]);
                }
            }
        }
        else {
            stickNowId = stickId;
        }

        return stickNowId;
    }

    /// <summary>
    /// Builds a level: places pairs of blocks on adjacent tiles, random-walks them to get a new
    /// start position, then hands over to GameDrawFindLevel through GameDrawRollStatus(2) for type
    /// 1, or to GameDrawFindLevelStart for type 2. Every random choice comes from
    /// RandomXXHashGetCode on strings built from levelSeeds plus a label and counter.
    /// </summary>
    IEnumerator GameDrawMap()
    {
        yield return null;

        blockData.Clear();

        rollFindLevelLoading.SetActive(true);
        rollFindLevelData = string.Empty;
        rollFindLevelStartTime = Time.time;

        //	Draw Dice
        int mDrawDiceTotal = 2;//number of dice
        // Number of block pairs: from world 120 up it is world - 119, so world 122 gives 3; below
        // that, from level 50 on one pair is added per max(10, 99 - world) levels, rounded, so
        // world 0 at level 100 gives 2 + round(50 / 99) = 3.
        if(world > 119)
        {
            mDrawDiceTotal = world - 120 + 1;
        }
        else if (level >= 50)
        {
            float mLevelsPerDice = 99f - world;
            if (mLevelsPerDice < 10f)
            {
                mLevelsPerDice = 10f;
            }

            mDrawDiceTotal += Mathf.RoundToInt((level - 50) / mLevelsPerDice);
        }

        int mDrawedDice = 0;//number of dice that is drawned

        // mDrawDicePos holds tiles still free to start a pair, mDrawedDicePos flags taken tiles
        // with 1, and mDrawedDicePosList lists taken tiles two per pair, in pair order.
        List<int> mDrawDicePos = new List<int>();
        List<int> mDrawedDicePosList = new List<int>();
        int[] mDrawedDicePos = new int[tileTotal];
        List<int> mDrawDiceNearPos = new List<int>();
        List<int> mDrawDiceNearEmptyPos = new List<int>();

        int mDrawDiceWhileTimes = 0;
        // Retries the whole placement with a new seed suffix until all pairs fit; each pass starts
        // again from an empty grid.
        while (mDrawedDice < mDrawDiceTotal)
        {
            mDrawDiceWhileTimes++;
            mDrawedDice = 0;
            mDrawDicePos.Clear();
            mDrawedDicePosList.Clear();

            for (int i = 0; i < tileTotal; i++)
            {
                mDrawDicePos.Add(i);
                mDrawedDicePos[i] = 0;
            }

            string mDrawDiceSeeds = levelSeeds + " DrawDicePos " + mDrawDiceWhileTimes.ToString() + " ";
            int mMaxWhileTimes = 0;

            // Picks a seeded free tile and pairs it with a free orthogonal neighbour; a tile
            // without a usable neighbour is dropped from the candidates, so each pass ends.
            while (mDrawDicePos.Count > 1)
            {
                mMaxWhileTimes++;

                int tPos = mDrawDicePos[(int)(GlobalHelper.RandomXXHashGetCode(mDrawDiceSeeds + " 1st " + mMaxWhileTimes) % (uint)mDrawDicePos.Count)];

                int tX = tPos % tileColsTotal;
                int ty = tPos / tileColsTotal;

                mDrawDiceNearPos.Clear();
                mDrawDiceNearEmptyPos.Clear();

                //	cords
                if (tX > 0)
                {
                    mDrawDiceNearPos.Add(tPos - 1);
                }

                if (tX < tileColsTotal - 1)
                {
                    mDrawDiceNearPos.Add(tPos + 1);
                }

                if (ty > 0)
                {
                    mDrawDiceNearPos.Add(tPos - tileColsTotal);
                }

                if (ty < tileRowsTotal - 1)
                {
                    mDrawDiceNearPos.Add(tPos + tileColsTotal);
                }

                foreach (var nearPos in mDrawDiceNearPos)
                {
                    if (mDrawedDicePos[nearPos] == 0)
                    {
                        mDrawDiceNearEmptyPos.Add(nearPos);
                    }
                }

                // With more than one pair required, one free neighbour is enough; with a single
                // pair, at least two are needed.
                if (mDrawDiceNearEmptyPos.Count > 1 || (mDrawDiceTotal > 1 && mDrawDiceNearEmptyPos.Count > 0))
                {
                    if (mDrawDiceTotal == 0)
                    {
                        int[] tPosRandom = new int[] { 0, 1 };
                        if (mDrawDiceNearEmptyPos.Count > 2)
                        {   
                            int tRandomPos = (int)(GlobalHelper.RandomXXHashGetCode(mDrawDiceSeeds + " 2nd " + mMaxWhileTimes) % mDrawDiceNearEmptyPos.Count);

                            tPosRandom[0] = tRandomPos;
                            tPosRandom[1] = tRandomPos + 1;
                            if (tPosRandom[1] >= mDrawDiceNearEmptyPos.Count)
                            {
                                tPosRandom[1] = 0;
                            }

                            mDrawedDicePos[tPos] = 1;
                            mDrawedDicePos[tPosRandom[0]] = 1;
                            mDrawedDicePos[tPosRandom[1]] = 1;
                            mDrawedDicePosList.Add(tPos);
                            mDrawedDicePosList.Add(tPosRandom[0]);
                            mDrawedDicePosList.Add(tPosRandom[1]);


                            mDrawDicePos.Remove(tPos);
                            mDrawDicePos.Remove(tPosRandom[0]);
                            mDrawDicePos.Remove(tPosRandom[1]);
                        }
                    }
                    else {
                        // The partner is the only free neighbour or a seeded pick among several;
                        // both tiles leave the candidate list, so pairs never share a tile.
                        int tPosRandom = mDrawDiceNearEmptyPos[0];
                        if (mDrawDiceNearEmptyPos.Count > 1)
                        {
                            tPosRandom = mDrawDiceNearEmptyPos[(int)(GlobalHelper.RandomXXHashGetCode(mDrawDiceSeeds + " 2nd " + mMaxWhileTimes) % mDrawDiceNearEmptyPos.Count)];
                        }

                        mDrawedDicePos[tPos] = 1;
                        mDrawedDicePos[tPosRandom] = 1;
                        mDrawedDicePosList.Add(tPos);
                        mDrawedDicePosList.Add(tPosRandom);

                        mDrawDicePos.Remove(tPos);
                        mDrawDicePos.Remove(tPosRandom);
                    }
                        

                    mDrawedDice++;
                    
                    if (mDrawedDice >= mDrawDiceTotal)
                    {
                        break;
                    }
                }
                else {
                    //	blocked
                    mDrawDicePos.Remove(tPos);
                }
            }
        }

        blockData.Clear();

        Vector3 mDiceZeroScale = Vector3.zero;

        // Creates two block objects per pair with the same seeded start angle drawn from one face
        // group; the dice mesh scale is zero, so they stay hidden until GameDrawMapStart drops
        // them in.
        for (int i = 0; i < mDrawDiceTotal; i++)
        {
            int[] mDiceTilePos = new int[] { mDrawedDicePosList[i * 2], mDrawedDicePosList[i * 2 + 1] };
            // tDiceFaceId picks one of the six groups and tDiceAngleId an entry within it; groups
            // 0 and 1 hold 16 entries, the others 8.
            int tDiceFaceId = (int)(GlobalHelper.RandomXXHashGetCode(levelSeeds + " mDiceFaceId " + i) % 6);
            int tTotal = rollFaceAngleData[tDiceFaceId].Length;
            int tDiceAngleId = (int)(GlobalHelper.RandomXXHashGetCode(levelSeeds + " mDiceAngleOne " + i) % tTotal);

            for (int j = 0; j < 2; j++)
            {
                var newDice = Instantiate(dicePrefab);
                newDice.transform.SetParent(groundParent.transform, false);

                newDice.transform.localPosition = tileData[mDiceTilePos[j]].pos + dicePosOffset;//dices location when star game

                PuzzleBlockInfo tBlock = new PuzzleBlockInfo();
                tBlock.blockRoll = newDice.GetComponent<LuckyBlockRoll>();
                tBlock.blockRoll.rollSelf.transform.localEulerAngles = rollFaceAngleData[tDiceFaceId][tDiceAngleId];
                tBlock.blockRoll.rollDice.transform.localScale = mDiceZeroScale;
                tBlock.startAngle = rollFaceAngleData[tDiceFaceId][tDiceAngleId];
                tBlock.tileStartId = mDiceTilePos[j];
                tBlock.tileNowId = mDiceTilePos[j];
                tileData[mDiceTilePos[j]].block = tBlock;
                // blockId equals the index in blockData, which GameDrawFindLevelCountAngle relies
                // on when it looks up neighbours.
                tBlock.blockId = blockData.Count;
                blockData.Add(tBlock);
            }
        }

        yield return new WaitForEndOfFrame();

        //	Roll Dice
        int mTotalMoves = 5;

        // Walk length is 5, or the level number capped at 15 once past level 5 outside world 120;
        // level 9 gives 9 moves and level 40 gives 15.
        if (level > 5 && world != 120)
        {
            mTotalMoves = level;

            if (mTotalMoves > 15)
            {
                mTotalMoves = 15;
            }
        }

        if (rollFindLevelType == 2)
        {
            GameDrawFindLevelStart();
        }
        else {
            int mDrawMoveTimes = 0;
            int mMoveLastDirection = -1;
            int mMoveLastDirectionTotal = 0;
            List<int> mMoveDirections = new List<int>();

            rollHintStep.Clear();
            // Repeats walks until one yields at least one step; after 1000 attempts the level is
            // skipped.
            while (rollHintStep.Count < 1)
            {
                rollHintStep.Clear();
                mDrawMoveTimes++;
                if (mDrawMoveTimes > 1000)
                {
                    Debug.Log("Try hints times > 20");
                    GameDrawSkipLevel();
                    yield break;
                }

                // From the second attempt on, every block returns to its start tile and angle with
                // rollCachedFace cleared, so each attempt walks from the same board.
                if (mDrawMoveTimes > 1)
                {
                    for (int i = 0; i < tileTotal; i++)
                    {
                        tileData[i].block = null;
                    }
                    for (int i = 0; i < blockData.Count; i++)
                    {
                        tileData[blockData[i].tileStartId].block = blockData[i];
                        blockData[i].tileNowId = blockData[i].tileStartId;
                        blockData[i].blockRoll.rollSelf.transform.localEulerAngles = blockData[i].startAngle;
                        blockData[i].blockRoll.rollCachedFace = string.Empty;
                        blockData[i].blockRoll.transform.localPosition = tileData[blockData[i].tileStartId].pos + dicePosOffset;
                    }
                }
                string mDrawMoveSeeds = levelSeeds + " DrawMoveTimes " + mDrawMoveTimes + " ";

                // Each step picks a seeded direction that is not the reverse of the last one, and
                // keeps it only if GameDrawMove shifts some block; a refused direction is removed
                // and another tried.
                for (int i = 0; i < mTotalMoves; i++)
                {
                    bool mIsMoved = false;
                    mMoveDirections.Clear();
                    for (int j = 0; j < 4; j++)
                    {
                        if (j != GameDrawGetDiffDirection(mMoveLastDirection))
                        {
                            // mMoveLastDirectionTotal counts repeats after the first use, so one
                            // direction can appear at most five times in a row.
                            if (j != mMoveLastDirection || mMoveLastDirectionTotal < 4)
                            {
                                mMoveDirections.Add(j);
                            }
                        }
                    }

                    int mOneMoveTryTimes = 0;
                    while (mMoveDirections.Count > 0)
                    {
                        mOneMoveTryTimes++;
                        if (mOneMoveTryTimes > 5)
                        {
                            break;
                        }

                        int tDirection = mMoveDirections[0];

                        if (mMoveDirections.Count > 1)
                        {
                            tDirection = mMoveDirections[(int)(GlobalHelper.RandomXXHashGetCode(mDrawMoveSeeds + " mDirection " + i + " mOneMoveTryTimes " + mOneMoveTryTimes) % mMoveDirections.Count)];
                        }

                        // Without animation GameDrawMove updates tileData and calls
                        // MakeRollComplete on each roll, so the board is in its new state on
                        // return.
                        if (GameDrawMove(tDirection))
                        {
                            rollHintStep.Add(tDirection);
                            if (tDirection == mMoveLastDirection)
                            {
                                mMoveLastDirectionTotal++;
                            }
                            else
                            {
                                mMoveLastDirectionTotal = 0;
                                mMoveLastDirection = tDirection;
                            }
                            mIsMoved = true;
                            break;
                        }

                        mMoveDirections.Remove(tDirection);
                    }

                    // A full-length walk that ends with all blocks matched is discarded. A blocked
                    // step ends the walk, which is kept only from the seventh step and the fifth
                    // attempt on, and then only if the board is not already matched.
                    if (mIsMoved)
                    {
                        if (i == mTotalMoves - 1)
                        {
                            yield return new WaitForEndOfFrame();
                            if (GameDrawCheckMatch() == true)
                            {
                                rollHintStep.Clear();
                            }
                        }
                    }
                    else {
                        //	can't move
                        if (i < 6 || mDrawMoveTimes < 5)
                        {
                            rollHintStep.Clear();
                        }
                        else
                        {
                            yield return new WaitForEndOfFrame();
                            if (GameDrawCheckMatch() == true)
                            {
                                rollHintStep.Clear();
                            }
                        }
                        break;
                    }
                }
            }
        }

        // The walked end position becomes the new start of every block; GameDrawFindLevel resets
        // to these values between its own attempts.
        for (int i = 0; i < blockData.Count; i++)
        {
            blockData[i].tileStartId = blockData[i].tileNowId;
            blockData[i].startAngle = blockData[i].blockRoll.rollSelf.transform.localEulerAngles;
        }

        // rollingStatus is still -1 from GameStart, so GameDrawRollStatus(2) starts
        // GameDrawFindLevel.
        if (rollFindLevelType == 1)
        {
            StartCoroutine(GameDrawRollStatus(2));
        }
        else {
            StartCoroutine(GameDrawMapStart());
        }
        
        yield return null;
    }

    /// <summary>
    /// Finishes a drawn level: restores the saved position when the save's hash and contents check
    /// out for this level, refreshes the match colours, counts a new start of the highest level,
    /// then drops the blocks in and unlocks input through GameDrawRollStatus(0).
    /// </summary>
    IEnumerator GameDrawMapStart()
    {
        bool mIsNewGame = true;

        rollFindLevelLoading.SetActive(false);
        // While help runs no restore is tried; when help runs or there is no save file, the file
        // is emptied.
        if (!helpIsShowing && File.Exists(gameSaveDataPath))
        {
            string tGameData = File.ReadAllText(gameSaveDataPath);
            // The file starts with a 16-character hash slice over luckyHash plus the rest,
            // followed by the lines "", "1.0,", "state,level,hintUsed," and the block list, as
            // GameSaveData writes them.
            if (tGameData.Length > 50)
            {
                string md5 = tGameData.Substring(0, 16);
                tGameData = tGameData.Substring(16);

                if (GlobalHelper.MD5GetString(GlobalGameHelper.luckyHash + tGameData).Substring(5, 16) == md5)
                {
                    string[] tGames = tGameData.Split(new[] { '\n' });
                    if (tGames.Length >= 4)
                    {
                        string[] tNowStatus = tGames[2].Split(',');
                        // Only a save written while a game ran, with a state above 0, and on the
                        // current level is used.
                        if (int.Parse(tNowStatus[0]) > 0)
                        {
                            if (int.Parse(tNowStatus[1]) == level)
                            {
                                hintIsUsed = int.Parse(tNowStatus[2]);

                                // A save with help in use resumes the help rather than the block
                                // positions.
                                if (hintIsUsed > 0)
                                {
                                    helpIsShowing = true;
                                    mIsNewGame = false;
                                }
                                else {
                                    string[] tStepTime = tGames[1].Split(',');
                                    float tStartTime = float.Parse(tStepTime[0]);
                                    string[] tBlockData = tGames[3].Split(',');

                                    // The block list holds five values per block plus the empty
                                    // piece after the final comma, so 4 blocks need at least 21
                                    // pieces.
                                    if (tBlockData.Length >= blockData.Count * 5 + 1)
                                    {
                                        for (int i = 0; i < tileTotal; i++)
                                        {
                                            tileData[i].block = null;
                                        }

                                        Vector3 tEuler = Vector3.zero;
                                        int tBlockId = 0;
                                        int tTilePos = 0;

                                        for (int i = 0; i < tBlockData.Length - 1; i++)
                                        {
                                            // Values cycle id, tile, x, y, z; a block is placed
                                            // and its tile filled when its z value arrives.
                                            int tTotalId = i % 5;
                                            if (tBlockId > blockData.Count - 1)
                                            {
                                                break;
                                            }

                                            if (tTotalId == 0)
                                            {
                                                tBlockId = int.Parse(tBlockData[i]);
                                            }
                                            else if (tTotalId == 1)
                                            {
                                                tTilePos = int.Parse(tBlockData[i]);
                                            }
                                            else if (tTotalId == 2)
                                            {
                                                tEuler.x = int.Parse(tBlockData[i]);
                                            }
                                            else if (tTotalId == 3)
                                            {
                                                tEuler.y = int.Parse(tBlockData[i]);
                                            }
                                            else if (tTotalId == 4)
                                            {
                                                tEuler.z = int.Parse(tBlockData[i]);

                                                blockData[tBlockId].blockRoll.rollCachedFace = string.Empty;
                                                blockData[tBlockId].blockRoll.rollSelf.transform.localEulerAngles = tEuler;
                                                blockData[tBlockId].tileNowId = tTilePos;
                                                tileData[tTilePos].block = blockData[tBlockId];
                                                blockData[tBlockId].blockRoll.transform.localPosition = tileData[tTilePos].pos + dicePosOffset;
                                            }
                                        }
                                        mIsNewGame = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            GameSaveDataClear();
        }

        GameDrawCheckMatch();

        // Only a fresh game on a level that has a target and equals the highest level counts as
        // another start of it.
        if (mIsNewGame && levelTarget > 0)
        {
            if (level == levelMax)
            {
                levelMaxPlayTimes++;
                GlobalHelper.LevelDataSet(world, level, levelMax, levelMaxPlayTimes);
            }
        }

        if (rollFindLevelType > -1)
        {
            // Loading shows for at least one second, so drawing that took 0.3 s waits another 0.7
            // s.
            float mDrawMapTime = Time.time - rollFindLevelStartTime;
            if (mDrawMapTime < 1f)
            {
                yield return new WaitForSeconds(1f - mDrawMapTime);
            }

            // Each block starts 3 units above its spot and bounces down over 0.85 s while its dice
            // mesh gets full scale.
            Vector3 mBlockPos = Vector3.zero;
            mBlockPos.y = 3f;

            for (int i = 0; i < blockData.Count; i++)
            {
                Vector3 oldPos = blockData[i].blockRoll.transform.localPosition;
                mBlockPos.x = oldPos.x;
                mBlockPos.z = oldPos.z;

                blockData[i].blockRoll.transform.localPosition = mBlockPos;
                blockData[i].blockRoll.transform.DOLocalMove(oldPos, 0.85f).SetEase(Ease.OutBounce);
                blockData[i].blockRoll.rollDice.transform.localScale = Vector3.one;
            }

            // Input unlocks one second later, when GameDrawRollStatus sets rollingStatus to 0.
            StartCoroutine(GameDrawRollStatus(0, 1f));
        }
        else {
            StartCoroutine(GameDrawRollStatus(0, 0.5f));
        }

        yield return null;
    }

    /// <summary>
    /// Drops a level that could not be generated: advances one level, wrapping to 1 past maxLevel
    /// below world 120, records it with 0 starts and restarts; gameIsRunning -1 lets GameStart's
    /// guard pass.
    /// </summary>
    private void GameDrawSkipLevel()
    {
        level += 1;
        if (world < 120 && level > GlobalGameHelper.maxLevel)
        {
            level = 1;
        }
        if (level > levelMax)
        {
            levelMax = level;
        }
        GlobalHelper.LevelDataSet(world, level, levelMax, 0);

        MainController.instance.gameIsRunning = -1;
        rollingStatus = -1;
        GameStart();
    }

    /// <summary>
    /// Lays out a level from rollFindLevelData, "tiles;hints;startIds;targetIds", where tiles and
    /// hints are comma lists and both id lists are '|' lists of orientation ids. Type 2 first reads
    /// line level - 1 of a per-world cache file.
    /// </summary>
    private void GameDrawFindLevelStart()
    {
        if (rollFindLevelType == 2)
        {
            string tCacheFileName = Application.persistentDataPath + "/DataWorld_" + world.ToString() + ".txt";
            string[] mLevelData = File.ReadAllText(tCacheFileName).Split(new[] { '\n' });

            rollFindLevelData = mLevelData[level - 1];
        }

        // Data too short to hold a level means the search found nothing, so the level is skipped.
        if (rollFindLevelData.Length < 5)
        {
            GameDrawSkipLevel();
            return;
        }

        string[] mLevelTileBlock = rollFindLevelData.Split(new[] { ';' });
        string[] mLevelTilePos = mLevelTileBlock[0].Split(new[] { ',' });
        string[] mLevelHintStep = mLevelTileBlock[1].Split(new[] { ',' });
        string[] mLevelAngleStart = mLevelTileBlock[2].Split(new[] { '|' });
        string[] mLevelAngleEnd = mLevelTileBlock[3].Split(new[] { '|' });

        rollHintStep.Clear();
        // The hint list ends with a comma, so its last, empty piece is left out.
        for (int i = 0; i < mLevelHintStep.Length - 1; i++)
        {
            rollHintStep.Add(int.Parse(mLevelHintStep[i]));
        }

        for (int i = 0; i < tileTotal; i++)
        {
            tileData[i].block = null;
        }

        for (int i = 0; i < blockData.Count; i++)
        {
            int tTilePos = int.Parse(mLevelTilePos[i]);
            tileData[tTilePos].block = blockData[i];

            blockData[i].tileStartId = tTilePos;
            blockData[i].blockRoll.transform.localPosition = tileData[blockData[i].tileStartId].pos + dicePosOffset;
            blockData[i].tileNowId = tTilePos;
            // Orientation ids become degrees through rollFaceAngleIdsData, so id 27 gives
            // (90,180,270); rollSelf gets the start angle and rollDice the target angle.
            blockData[i].startAngle = rollFaceAngleIdsData[int.Parse(mLevelAngleStart[i])] * 90;
            blockData[i].blockRoll.rollSelf.transform.localEulerAngles = blockData[i].startAngle;
            blockData[i].blockRoll.rollDice.transform.localEulerAngles = rollFaceAngleIdsData[int.Parse(mLevelAngleEnd[i])] * 90;
        }

        // rollingStatus -1 keeps swipes ignored until GameDrawMapStart hands over.
        rollingStatus = -1;
        StartCoroutine(GameDrawMapStart());
    }

    /// <summary>
    /// Searches for a level by a long seeded random walk from the current start, recording after
    /// each move the direction, every block's tile and every rollSelf angle. Once at least 20 moves
    /// exist and every block touches another block, the state recorded before the last
    /// mLastStepTotal moves becomes the start, those moves become the hints, and neighbouring
    /// blocks get shared target angles.
    /// </summary>
    IEnumerator GameDrawFindLevel()
    {
        string mLevelDataPath = Application.persistentDataPath + "/DataWorld_" + world.ToString() + ".txt";

        int mDrawMoveTimes = 0;
        int mMoveLastDirection = -1;
        int mMoveLastDirectionTotal = 0;
        List<int> mMoveDirections = new List<int>();
        List<string> mHintStep = new List<string>();

        // Each attempt restarts from the same start position; after 10000 attempts the level is
        // skipped.
        while (mHintStep.Count < 20)
        {
            mHintStep.Clear();
            mDrawMoveTimes++;
            if (mDrawMoveTimes > 10000)
            {
                Debug.Log("find level times > 20");
                GameDrawSkipLevel();
                yield break;
            }

            if (mDrawMoveTimes > 1)
            {
                for (int i = 0; i < tileTotal; i++)
                {
                    tileData[i].block = null;
                }

                for (int i = 0; i < blockData.Count; i++)
                {
                    tileData[blockData[i].tileStartId].block = blockData[i];
                    blockData[i].tileNowId = blockData[i].tileStartId;
                    blockData[i].blockRoll.rollSelf.transform.localEulerAngles = blockData[i].startAngle;
                    blockData[i].blockRoll.rollCachedFace = string.Empty;
                    blockData[i].blockRoll.transform.localPosition = tileData[blockData[i].tileStartId].pos + dicePosOffset;
                }
            }

            string mDrawMoveSeeds = levelSeeds + " FindLevelTimes " + mDrawMoveTimes + " ";

            // If 10000 moves pass without the touch test succeeding, the attempt still holds at
            // least 20 records, the outer loop ends with rollFindLevelData empty, and
            // GameDrawFindLevelStart skips the level.
            for (int i = 0; i < 10000; i++)
            {
                bool mIsMoved = false;
                
                mMoveDirections.Clear();
                for (int j = 0; j < 4; j++)
                {
                    if (j != GameDrawGetDiffDirection(mMoveLastDirection))
                    {
                        if (j != mMoveLastDirection || mMoveLastDirectionTotal < 4)
                        {
                            mMoveDirections.Add(j);
                        }
                    }
                }

                int mOneMoveTryTimes = 0;
                while (mMoveDirections.Count > 0)
                {
                    mOneMoveTryTimes++;
                    if (mOneMoveTryTimes > 5)
                    {
                        break;
                    }

                    int tDirection = mMoveDirections[0];
                    
                    if (mMoveDirections.Count > 1)
                    {
                        tDirection = mMoveDirections[(int)(GlobalHelper.RandomXXHashGetCode(mDrawMoveSeeds + " mDirection " + i + " mOneMoveTryTimes " + mOneMoveTryTimes) % mMoveDirections.Count)];
                    }

                    if (GameDrawMove(tDirection))
                    {
                        // Only the newest 31 records are kept; at most 17 are ever read back,
                        // since mLastStepTotal is at most 16.
                        if (mHintStep.Count > 30)
                        {
                            mHintStep.RemoveAt(0);
                        }
                        // A record for two blocks reads like "1,4,10;90,0,180|0,270,0|":
                        // direction, each block's tile, then each block's angles as whole degrees.
                        string tHintStep = tDirection.ToString();
                        string mLevelFaceAngle = string.Empty;
                        for (int j = 0; j < blockData.Count; j++)
                        {
                            tHintStep += "," + blockData[j].tileNowId;
                            Vector3 mEuler = blockData[j].blockRoll.rollSelf.transform.localEulerAngles;
                            mLevelFaceAngle += string.Format("{0},{1},{2}|", (int)mEuler.x, (int)mEuler.y, (int)mEuler.z);
                        }
                        tHintStep += ";" + mLevelFaceAngle;
                        mHintStep.Add(tHintStep);

                        if (tDirection == mMoveLastDirection)
                        {
                            mMoveLastDirectionTotal++;
                        }
                        else
                        {
                            mMoveLastDirectionTotal = 0;
                            mMoveLastDirection = tDirection;
                        }

                        mIsMoved = true;
                        break;
                    }

                    mMoveDirections.Remove(tDirection);
                }

                if (mIsMoved)
                {
                    if (mHintStep.Count >= 20)
                    {
                        yield return new WaitForEndOfFrame();
                        // Match type 1 only asks that every block touch another block; target
                        // faces are then assigned from this final arrangement.
                        if (GameDrawCheckMatch(1) == true)
                        {
                            // Hint length is floor(blocks * 2.25), 5 below level 5, and 16 once
                            // above 15; 4 blocks give 9 moves, 8 blocks give 18 and so 16.
                            int mLastStepTotal = Mathf.FloorToInt(blockData.Count * 2.25f);
                            if (level < 5)
                            {
                                mLastStepTotal = 5;
                            }
                            else if (mLastStepTotal > 15)
                            {
                                mLastStepTotal = 16;
                            }

                            // Substring(2) drops the leading direction digit and comma, leaving
                            // the block tiles of that state.
                            string[] mLevelLastStep = mHintStep[mHintStep.Count - mLastStepTotal - 1].Split(new[] { ';' });

                            string mLevelTilePos = mLevelLastStep[0].Substring(2);
                            string mLevelHintStep = string.Empty;
                            string mLevelFaceAngle = string.Empty;
                            string mLevelFaceAngleIds = string.Empty;

                            Vector3[] mEulerAngle = new Vector3[blockData.Count];

                            string[] mLevelAngleData = mLevelLastStep[1].Split(new[] { '|' });

                            Vector3 mTempAngle = Vector3.zero;

                            for (int j = 0; j < blockData.Count; j++)
                            {
                                string[] mParseAngle = mLevelAngleData[j].Split(new[] { ',' });

                                mTempAngle.x = int.Parse(mParseAngle[0]);
                                mTempAngle.y = int.Parse(mParseAngle[1]);
                                mTempAngle.z = int.Parse(mParseAngle[2]);

                                mEulerAngle[j] = mTempAngle;
                                // Degrees become quarter-turn parts, so (270,90,0) gives "3,1,0",
                                // which is id 52.
                                mLevelAngleData[j] = GameDrawFindLevelParseAngle((int)mEulerAngle[j].x) + "," + GameDrawFindLevelParseAngle((int)mEulerAngle[j].y) + "," + GameDrawFindLevelParseAngle((int)mEulerAngle[j].z);
                                mLevelFaceAngle += rollFaceAngleIdsFromString[mLevelAngleData[j]] + "|";
                            }

                            // Gives the blocks, still on their final tiles, shared rollDice target
                            // angles in adjacent pairs.
                            GameDrawFindLevelCountAngle();

                            int[] tStep = new int[mLastStepTotal];
                            // Collects the last mLastStepTotal directions in play order as
                            // "d,d,...,"; each record's first two characters are the direction and
                            // its comma.
                            for (int j = mHintStep.Count - mLastStepTotal; j < mHintStep.Count; j++)
                            {
                                mLevelHintStep += mHintStep[j].Substring(0, 2);
                                tStep[mHintStep.Count - j - 1] = int.Parse(mHintStep[j].Substring(0, 1));
                            }

                            // Reads back the target angles just set on rollDice and turns them
                            // into orientation ids.
                            for (int j = 0; j < blockData.Count; j++)
                            {
                                mEulerAngle[j] = blockData[j].blockRoll.rollDice.transform.localEulerAngles;
                            }

                            for (int j = 0; j < blockData.Count; j++)
                            {
                                mLevelFaceAngleIds += rollFaceAngleIdsFromString[GameDrawFindLevelParseAngle((int)mEulerAngle[j].x) + "," + GameDrawFindLevelParseAngle((int)mEulerAngle[j].y) + "," + GameDrawFindLevelParseAngle((int)mEulerAngle[j].z)] + "|";
                            }

                            rollFindLevelData = mLevelTilePos + ";" + mLevelHintStep + ";" + mLevelFaceAngle + ";" + mLevelFaceAngleIds;

                            break;
                        }
                    }
                }
                else
                {
                    //	存在无法解决的关卡
                    mHintStep.Clear();
                    break;
                }
            }
        }

        GameDrawFindLevelStart();
    }

    private Vector3 GameDrawParseAngleToBig(Vector3 mAngle)
    {
        for (int i = 0; i < 3; i++)
        {
            float tEuler = mAngle.x;
            if (i == 1)
            {
                tEuler = mAngle.y;
            }
            else if (i == 2)
            {
                tEuler = mAngle.z;
            }
            tEuler = (int)tEuler % 360;
            if (tEuler < 0)
            {
                tEuler += 360;
            }
            
            if (i == 0)
            {
                mAngle.x = tEuler;
            }
            else if (i == 1)
            {
                mAngle.y = tEuler;
            }
            else {
                mAngle.z = tEuler;
            }
        }
        return mAngle;
    }

    /// <summary>
    /// Assigns target angles so that blocks form matching pairs: lists each block's orthogonal
    /// neighbours, orders blocks by fewest neighbours, then pairs each unpaired block with a seeded
    /// unpaired neighbour and gives both one random angle. matchStatus serves here as the paired
    /// flag; GameDrawCheckMatch overwrites it later.
    /// </summary>
    private void GameDrawFindLevelCountAngle()
    {
        int[][] mBlockNear = new int[blockData.Count][];
        int[] mBlockNearId = new int[blockData.Count];
        List<int> mNearBlockIds = new List<int>();

        //	cords
        for (int i = 0; i < blockData.Count; i++)
        {
            mBlockNearId[i] = i;
            mNearBlockIds.Clear();
            int tPos = blockData[i].tileNowId;
            int ctX = tPos % tileColsTotal;
            int ctY = tPos / tileColsTotal;
            if (ctX > 0 && tileData[tPos - 1].block != null)
            {
                mNearBlockIds.Add(tileData[tPos - 1].block.blockId);
            }
            
            if (ctX < tileColsTotal - 1 && tileData[tPos + 1].block != null)
            {
                mNearBlockIds.Add(tileData[tPos + 1].block.blockId);
            }

            if (ctY > 0 && tileData[tPos - tileColsTotal].block != null)
            {
                mNearBlockIds.Add(tileData[tPos - tileColsTotal].block.blockId);
            }

            if (ctY < tileRowsTotal - 1 && tileData[tPos + tileColsTotal].block != null)
            {
                mNearBlockIds.Add(tileData[tPos + tileColsTotal].block.blockId);
            }

            mBlockNear[i] = mNearBlockIds.ToArray();
        }

        // A selection sort of block indices by neighbour count, fewest first, so blocks with few
        // neighbours choose partners before those neighbours are taken.
        for (int i = 0; i < blockData.Count; i++)
        {
            blockData[i].matchStatus = 0;
            int tTopTotal = mBlockNear[mBlockNearId[i]].Length;
            for (int j = i + 1; j < blockData.Count; j++)
            {
                if (mBlockNear[mBlockNearId[j]].Length < tTopTotal)
                {
                    tTopTotal = mBlockNear[mBlockNearId[j]].Length;

                    //	swap id
                    int mTempTopId = mBlockNearId[i];
                    mBlockNearId[i] = mBlockNearId[j];
                    mBlockNearId[j] = mTempTopId;
                }
            }
        }

        for (int i = 0; i < blockData.Count; i++)
        {
            int mBlockId = mBlockNearId[i];
            if (blockData[mBlockId].matchStatus == 1)
            {
                continue;
            }

            blockData[mBlockId].matchStatus = 1;
            blockData[mBlockId].blockRoll.rollCachedFace = string.Empty;

            int mNearEmptyTotal = 0;
            for (int j = 0; j < mBlockNear[mBlockId].Length; j++)
            {
                if (blockData[mBlockNear[mBlockId][j]].matchStatus == 0)
                {
                    mNearEmptyTotal++;
                }
            }

            // With every neighbour already paired, the block copies its first neighbour's angle;
            // at least one neighbour exists because GameDrawCheckMatch(1) succeeded.
            if (mNearEmptyTotal == 0)
            {
                blockData[mBlockId].blockRoll.SetDiceAngle(blockData[mBlockNear[mBlockId][0]].blockRoll.GetDiceAngle());
            }
            else
            {
                int mNearEmptyBlockId = 0;
                
                if (mNearEmptyTotal > 1)
                {
                    // The hash picks the n-th unpaired neighbour; the loop below walks the
                    // neighbour list to turn that count into a block id, so n = 1 skips the first
                    // unpaired neighbour.
                    mNearEmptyBlockId = (int)(GlobalHelper.RandomXXHashGetCode(levelSeeds + " CountAngle FaceMatch " + i) % mNearEmptyTotal);
                }

                mNearEmptyTotal = 0;
                for (int j = 0; j < mBlockNear[mBlockId].Length; j++)
                {
                    if (blockData[mBlockNear[mBlockId][j]].matchStatus == 0)
                    {
                        if (mNearEmptyTotal == mNearEmptyBlockId)
                        {
                            mNearEmptyBlockId = mBlockNear[mBlockId][j];

                            break;
                        }
                        mNearEmptyTotal++;
                    }
                }

                int tDiceFaceId = (int)(GlobalHelper.RandomXXHashGetCode(levelSeeds + " CountAngle DiceFaceId " + i) % 6);
                int tTotal = rollFaceAngleData[tDiceFaceId].Length;
                int tDiceAngleId = (int)(GlobalHelper.RandomXXHashGetCode(levelSeeds + " CountAngle DiceAngleOne " + i) % tTotal);
                Vector3 tDiceAngle = rollFaceAngleData[tDiceFaceId][tDiceAngleId];
                blockData[mBlockId].blockRoll.SetDiceAngle(tDiceAngle);
                blockData[mNearEmptyBlockId].matchStatus = 1;

                blockData[mNearEmptyBlockId].blockRoll.SetDiceAngle(tDiceAngle);
            }
        }
    }

    /// <summary>
    /// Turns a degree value into a quarter-turn count as text after wrapping into 0..359, e.g. -90
    /// gives 270, then "3"; 180 gives "2"; 359 gives "0". Used as part of the keys for the angle
    /// id table.
    /// </summary>
    private string GameDrawFindLevelParseAngle(int mNumber){
        mNumber = mNumber % 360;
        if (mNumber < 0)
        {
            mNumber += 360;
        }
        mNumber = Mathf.RoundToInt((float)mNumber / 90) % 4;

        return mNumber.ToString();
    }

    //	directions
    private int GameDrawGetDiffDirection(int mDirection)
    {
        // Returns the reverse direction, 0 with 2 and 1 with 3; out-of-range input such as the -1
        // used before any move comes back unchanged, so no direction is excluded.
        if (mDirection < 0 || mDirection > 3)
        {
            return mDirection;
        }

        int[] tDirections = new int[] { 2, 3, 0, 1 };
        return tDirections[mDirection];
    }

    /// <summary>
    /// Rolls every block that can move one tile in mDirection: 0 to the next row, 2 the previous
    /// row, 1 the next column, 3 the previous column. Lines are visited from the target edge
    /// backward, so a line of blocks advances one tile each and a block stays when its target is
    /// taken or walled off. Returns whether anything moved.
    /// </summary>
    private bool GameDrawMove(int mDirection, int mAnimate = 0)
    {
        bool mIsMoved = false;
        int mLastRowOrCol = tileColsTotal - 1;
        for (int i = 0; i < tileTotal; i++)
        {
            tileOldBlockData[i] = tileData[i].block;
        }

        rollingTotal = 0;
        // i runs 1 to 5 away from the target edge and j across the lines; for direction 0, i = 1
        // and j = 2 move tile 26 in row 4 into tile 32 in row 5.
        for (int i = 1; i < tileColsTotal; i++)
        {
            for (int j = 0; j < tileColsTotal; j++)
            {
                int k = 0;
                int l = 0;
                int m = 0;

                if (mDirection == 0)
                {
                    k = (mLastRowOrCol - i) * tileColsTotal + j;
                    l = k + tileColsTotal;
                }
                else if (mDirection == 2)
                {
                    k = i * tileColsTotal + j;
                    l = k - tileColsTotal;
                }
                else if (mDirection == 1)
                {
                    k = mLastRowOrCol - i + j * tileColsTotal;
                    l = k + 1;
                }
                else if (mDirection == 3)
                {
                    k = i + j * tileColsTotal;
                    l = k - 1;
                }

                if (tileOldBlockData[k] == null)
                {
                    continue;
                }

                if (tileData[l].block != null)
                {
                    continue;
                }

                //	jugle border
                if (mDirection == 0)
                {
                    // A wall between two tiles is stored once, as border 0 or border 1 of the
                    // lower-id tile, so moves toward lower ids read the target tile's flag.
                    m = tileData[k].tileBorders[0];
                }
                else if (mDirection == 2)
                {
                    m = tileData[l].tileBorders[0];
                }
                else if (mDirection == 1)
                {
                    m = tileData[k].tileBorders[1];
                }
                else if (mDirection == 3)
                {
                    m = tileData[l].tileBorders[1];
                }

                if (m == 0)
                {
                    mIsMoved = true;
                    rollingTotal++;
                    tileData[l].block = tileData[k].block;

                    tileData[k].block.tileNowId = l;
                    // Animated rolls report back through GameDrawMoveCallBack; otherwise each roll
                    // completes at once, as generation needs.
                    if (mAnimate == 1)
                    {
                        tileData[k].block.blockRoll.MakeRollTo(mDirection, 1, GameDrawMoveCallBack);
                    }
                    else {
                        tileData[k].block.blockRoll.MakeRollTo(mDirection, 1, null);
                        tileData[k].block.blockRoll.MakeRollComplete(true);
                    }

                    tileData[k].block = null;
                }
            }
        }

        if (mIsMoved && mAnimate > 0)
        {
            rollingSoundTimer = rollingSpeed;
            rollingSoundTotal = 1;
        }
        
        return mIsMoved;
    }

    /// <summary>
    /// Called once per finished roll; when the last of the rollingTotal rolls reports,
    /// GameDrawRollStatus(0) settles the move.
    /// </summary>
    void GameDrawMoveCallBack(LuckyBlockRoll mRoll)
    {
        rollingTotal--;
        if (rollingTotal <= 0)
        {
            StartCoroutine(GameDrawRollStatus(0));
        }
    }

    /// <summary>
    /// After an optional delay, acts on the state being left, then sets rollingStatus to mStatus.
    /// Leaving a roll (1) checks for a win, else advances the help or saves; leaving drawing (-1)
    /// starts the level search for type 1 when called with 2, or otherwise starts the help if it is
    /// on.
    /// </summary>
    IEnumerator GameDrawRollStatus(int mStatus, float mTimer = 0)
    {
        if (mTimer > 0)
        {
            yield return new WaitForSeconds(mTimer);
        }

        if (rollingStatus == 1)
        {
            if (GameDrawCheckMatch() == true)
            {
                gameOverType = 1;
                StartCoroutine(GameOver());
            }
            else if (helpIsShowing)
            {
                ShowHelpStep(-1);
            }
            else
            {
                GameSaveData();
            }
        }
        else if (rollingStatus == -1)
        {
            if (rollFindLevelType == 1 && mStatus == 2)
            {
                StartCoroutine(GameDrawFindLevel());
            }
            else
            {
                if (helpIsShowing)
                {
                    // rollingStatus must be 0 before ShowHelp(0), because its GameSaveData call
                    // writes nothing while the status is negative.
                    rollingStatus = 0;
                    ShowHelp(0);
                }
            }
        }

        rollingStatus = mStatus;
    }

    /// <summary>
    /// Marks each block matched when an orthogonal neighbour block has the same face id (type 0) or
    /// when any neighbour block exists (type 1), colours it with diceMaterial[0] or [1], and
    /// returns whether all are matched; with no blocks it returns true.
    /// </summary>
    bool GameDrawCheckMatch(int mMatchType = 0)
    {
        bool mAllBlockOk = true;
        List<int> mNearPos = new List<int>();
        for (int i = 0; i < blockData.Count; i++)
        {
            mNearPos.Clear();
            int tPos = blockData[i].tileNowId;
            int tctX = tPos % tileColsTotal;
            int tctY = tPos / tileColsTotal;
            //	Check cords

            if (tctX > 0)
            {
                mNearPos.Add(tPos - 1);
            }

            if (tctX < tileColsTotal - 1)
            {
                mNearPos.Add(tPos + 1);
            }

            if (tctY > 0)
            {
                mNearPos.Add(tPos - tileColsTotal);
            }

            if (tctY < tileRowsTotal - 1)
            {
                mNearPos.Add(tPos + tileColsTotal);
            }

            // The result of GetFaceId is the key into rollAngleToFaceData, which gives a face id 0
            // to 5.
            int tTopFaceId = (int)rollAngleToFaceData[blockData[i].blockRoll.GetFaceId()];
            blockData[i].matchStatus = 0;
            foreach (var nearPos in mNearPos)
            {
                if (tileData[nearPos].block != null)
                {
                    int tNearFaceId = (int)rollAngleToFaceData[tileData[nearPos].block.blockRoll.GetFaceId()];

                    if (tTopFaceId == tNearFaceId || mMatchType == 1)
                    {
                        blockData[i].matchStatus = 1;

                        break;
                    }
                }
            }

            if (blockData[i].matchStatus == 0)
            {
                mAllBlockOk = false;
            }

            blockData[i].blockRoll.rollDice.GetComponent<MeshRenderer>().material = diceMaterial[blockData[i].matchStatus];
        }

        return mAllBlockOk;
    }

    /// <summary>
    /// Starts a level when no game runs: reloads progress in single-player, picks a stick, clears
    /// the board, rebuilds walls from the seed, starts GameDrawMap and sets the continue allowance.
    /// In single-player gameIsRunning ends at 2, which GameOneTap handles on the first tap.
    /// </summary>
    public void GameStart()
    {
        if (MainController.instance.gameIsRunning < 1)
        {
            if (gameMode == 0)
            {
                GameGetLevelData();
            }

            MainController.instance.GamePrepareHide();
            MainController.instance.GamePrepareShow(0);
            MainController.instance.GamePrepareShow(2);
            MainController.instance.gameIsPrepared = 0;
            MainController.instance.gamePageId = -1;
            gameOverType = 0;

            // The stick is chosen again in single-player, while the network game status is 0, or
            // on the first start, when stickLastId is still -2.
            if (gameMode == 0 || PlayerP2PNet.gameStatus == 0 || stickLastId < -1)
            {
                stickNowId = GameGetStickId();
            }

            stickLastId = stickNowId;

            ScoreManager.instance.Reset();

            bool mIsFirstStartGame = true;
            hintIsUsed = 0;

            //	start new game
            for (int i = 0; i < groundParent.transform.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so old blocks and walls still
                // exist while the rest of this call runs.
                Destroy(groundParent.transform.GetChild(i).gameObject);
            }

            // A negative world has no target: the score counts up and, in single-player, the seed
            // is a random number instead of the level string.
            if (world < 0) {
                levelTxt.text = " ";
                scoreTxt.text = "0";
                if (gameMode == 0)
                {
                    levelSeeds = string.Format("{0:F10}", UnityEngine.Random.Range(0f, 9f));
                }
                levelTarget = 0;
            }
            else
            {
                // World 3, level 7 shows "03-07" and needs 27 points.
                levelTxt.text = string.Format("{0:D2}-{1:D2}", world, level);
                levelTarget = 20 + level;
                scoreTxt.text = "";
            }

            //	draw border
            for (int i = 0; i < tileTotal; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    tileData[i].tileBorders[j] = 0;
                }
                tileData[i].block = null;
                int tx = i % tileColsTotal;
                int ty = Mathf.FloorToInt(i / tileColsTotal);
                // Edge tiles get one outer wall flag: column 0 border 3, the last column border 1,
                // otherwise row 0 border 2 and the last row border 0.
                if (tx == 0)
                {
                    tileData[i].tileBorders[3] = 1;
                }
                else if (tx == tileColsTotal - 1)
                {
                    tileData[i].tileBorders[1] = 1;
                }
                else if (ty == 0)
                {
                    tileData[i].tileBorders[2] = 1;
                }
                else if (ty == tileRowsTotal - 1)
                {
                    tileData[i].tileBorders[0] = 1;
                }
            }

            // Twelve entries of tileCanAddBorderIds are chosen from the seed, and each gets a wall
            // on border 0 or 1, also chosen from the seed.
            int[] mTilePoss = GlobalHelper.RandomGetArrayBySeed(0, tileCanAddBorderIds.Count - 1, 12, levelSeeds + " randomborderids ");

            for (int i = 0; i < mTilePoss.Length; i++)
            {
                int mPosId = (int)(GlobalHelper.RandomXXHashGetCode(levelSeeds + " randomborderids pos " + i) % 2);
                int mPos = tileCanAddBorderIds[mTilePoss[i]];
                tileData[mPos].tileBorders[mPosId] = 1;


                //	Visible Borders
                var mBorderObj = Instantiate(borderPrefab);
                mBorderObj.transform.SetParent(groundParent.transform, false);
                
                Vector3 mScale = Vector3.one;
                // The wall sits at the middle of the chosen edge; a border 0 wall runs along x and
                // a border 1 wall along z, each diceWidth long and 0.05 thick.
                Vector3 mPosition = tileData[mPos].pos + tileBorderPos[mPosId];


                mPosition.y = 0;
                mBorderObj.transform.localPosition = mPosition;
                // The wall grows up from zero height over one second; the y scale is saved in
                // mScale before being zeroed.
                mBorderObj.transform.DOLocalMoveY(0.28f, 1f);
                mPosition = mBorderObj.transform.localScale;//border length and width when game draw map
                if (mPosId == 0)
                {
                    mPosition.x = diceWidth;
                    mPosition.z = 0.05f;
                }
                else
                {
                    mPosition.x = 0.05f;
                    mPosition.z = diceWidth;
                }

                mScale = mPosition;
                mPosition.y = 0;

                mBorderObj.transform.localScale = mPosition;
                mBorderObj.transform.DOScaleY(mScale.y, 1f);
            }

            // Drawing runs with rollingStatus -1, so swipes are ignored until the blocks land.
            rollingStatus = -1;
            GlobalGameHelper.btnClicked = 5;
            MainController.instance.gameIsRunning = 1;
            StartCoroutine(GameDrawMap());

            // Continue defaults: at most one, and a rate of 10000 points so the score adds none.
            gameContinueTotal = 0;
            gameContinueTotalNow = 0;
            gameContinueTotalMax = 1;
            gameContinueTotalRate = 10000f;

            if (levelTarget > 0)
            {
                // Example: level 60 with levelMax 60 and 25 starts gives a cap of 1 + 2 + 2 = 5;
                // target 80 gives tMax 38 and a rate of 38 / 4 = 9.5 points per extra continue.
                gameContinueTotalMax = 1 + Mathf.FloorToInt(level / 30);
                int mLastPlayTimes = 0;
                // The highest level uses its stored start count; a lower level counts repeated
                // starts in the static pair, and switching to another lower level resets that
                // count.
                if (level == levelMax)
                {
                    mLastPlayTimes = levelMaxPlayTimes;
                }
                else if (level == gameContinueLastLevel)
                {
                    mLastPlayTimes = gameContinueLastLevelPlayTimes;
                }
                else
                {
                    gameContinueLastLevelPlayTimes = 0;
                }
                gameContinueLastLevel = level;
                gameContinueLastLevelPlayTimes++;

                if (levelTarget >= 10)
                {
                    gameContinueTotalMax += Mathf.FloorToInt(mLastPlayTimes / 10);
                    if (gameContinueTotalMax > 1)
                    {
                        float tMax = (levelTarget * 0.6f) - 10;
                        if (tMax < 0)
                        {
                            gameContinueTotalRate = 1f;
                        }
                        else {
                            gameContinueTotalRate = tMax / (gameContinueTotalMax - 1);
                            if (gameContinueTotalRate < 1f)
                            {
                                gameContinueTotalRate = 1f;
                            }
                        }
                    }
                }
            }
            // With ads on, the banner shows only after more than ten plays and while playTimesNow
            // is not -1.
            if (GlobalHelper.AdIsDisable() == 0)
            {
                if (GlobalHelper.playTimes > 10 && GlobalHelper.playTimesNow != -1)
                {
                    GlobalHelper.AdShowBanner();
                }
                else {
                    GlobalHelper.AdHideBanner();
                }
            }

            if (gameMode > 0)
            {
                MainController.instance.gameIsRunning = 1;

                MainController.instance.GamePrepareShow(11);
            }
            else
            {
                // The help is forced on world 120, level 1, and stays on if it was already
                // running.
                if (helpIsShowing || world == 120 && level == 1)
                {
                    helpIsShowing = true;
                    helpStep = 0;
                }

                MainController.instance.gameIsRunning = 2;
            }
        }
    }

    /// <summary>
    /// Handles a continue: counts one used and sets gameIsRunning to 3, which GameOneTap treats as
    /// resuming music rather than starting it.
    /// </summary>
    public void GameRestart()
    {
        if (MainController.instance.gameIsRunning < 1)
        {
            gameContinueTotalNow++;

            MainController.instance.GamePrepareHide();
            MainController.instance.GamePrepareShow(0);
            MainController.instance.GamePrepareShow(2);
            MainController.instance.gameIsPrepared = 0;
            MainController.instance.gameIsRunning = 3;
            MainController.instance.gamePageId = -1;
            GlobalGameHelper.btnClicked = 5;

            if (GlobalHelper.AdIsDisable() == 0)
            {
                GlobalHelper.AdHideBanner();
            }
        }
    }

    /// <summary>
    /// Shows the SpeedFast icon in world 0 below level 5 or while the stored hint total is above 0,
    /// SpeedNormal otherwise, then resets the button look.
    /// </summary>
    void GameHintBtnCheckTotal()
    {
        var mImage = hintBtn.transform.Find("Image").GetComponent<Image>();

        if (world == 0 && level < 5 || PlayerPrefs.GetInt("HintTotal") > 0)
        {
            mImage.sprite = Resources.Load<Sprite>("Selrelia/Images/Btn/SpeedFast");
        }
        else {
            mImage.sprite = Resources.Load<Sprite>("Selrelia/Images/Btn/SpeedNormal");
        }
        GameHintBtnReset();
    }

    /// <summary>
    /// Stops any tween on the button image and shows it faint at alpha 0.2, fully filled and
    /// clickable.
    /// </summary>
    void GameHintBtnReset()
    {
        hintBtn.image.DOKill();
        Color mColor = Color.white;
        mColor.a = 0.2f;
        hintBtn.image.color = mColor;
        hintBtn.image.fillAmount = 1;
        hintBtn.enabled = true;
    }

    /// <summary>
    /// Adds to the stored hint count, writing PlayerPrefs only for a non-zero change; AddHint(0)
    /// just refreshes the label and icon.
    /// </summary>
    public void AddHint(int mAddTotal)
    {
        int mTotal = PlayerPrefs.GetInt("HintTotal");
        mTotal += mAddTotal;
        if (mAddTotal != 0)
        {
            PlayerPrefs.SetInt("HintTotal", mTotal);
            PlayerPrefs.Save();
        }

        hintTotalText.text = mTotal.ToString();

        GameHintBtnCheckTotal();
    }

    /// <summary>
    /// Starts or continues the help; step 0 also marks help as used and saves, so reopening the
    /// level resumes the help.
    /// </summary>
    public void ShowHelp(int mStep = 1)
    {
        if (mStep == 0)
        {
            //	using help
            hintIsUsed = 1;
            GameSaveData();
        }

        helpIsShowing = true;
        helpFinger.gameObject.SetActive(true);

        MainController.instance.GamePrepareShow(7);

        if (mStep == 0)
        {
            helpStep = 0;
        }

        ShowHelpStep(mStep);
    }

    /// <summary>
    /// -1 advances to the next step and any other value jumps there. The finger loops a 2 s swipe
    /// along the hint direction while fading: indices 0 to 3 are up, right, down and left of
    /// (0,100), and direction d runs from the opposite point to point d, so direction 1 goes from
    /// (-100,100) to (100,100).
    /// </summary>
    private void ShowHelpStep(int mStep)
    {
        if (mStep == -1)
        {
            helpStep++;
            mStep = helpStep;
        }
        else
        {
            helpStep = mStep;
        }

        // Only steps 0 and 1 have their own text; later steps keep the text already shown.
        if (helpStep< 2)
        {
            helpText.text = Honeti.I18N.instance.getValue("^help_" + helpStep);
        }

        helpFinger.gameObject.SetActive(true);
        var mFingerBtn = helpFinger.transform.GetComponent<Image>();

        helpFinger.transform.DOKill();
        mFingerBtn.DOKill();
        mFingerBtn.color = Color.white;

        float mMoveTotal = 100;
        float mMoveHost = 100;

        Vector2[] mMoveTo = new Vector2[]{
            new Vector2(0, mMoveHost + mMoveTotal),
            new Vector2(mMoveTotal, mMoveHost),
            new Vector2(0, mMoveHost - mMoveTotal),
            new Vector2(-mMoveTotal, mMoveHost),
        };

        int[,] trailFromTo = new int[,]{
            {2, 0},
            {3, 1},
            {0, 2},
            {1, 3},
        };

        // Past the last hint step no new swipe tween starts.
        if (helpStep < rollHintStep.Count)
        {
            int mStepId = rollHintStep[helpStep];
            helpFinger.transform.localPosition = mMoveTo[trailFromTo[mStepId, 0]];
            helpFinger.transform.DOLocalMove(mMoveTo[trailFromTo[mStepId, 1]], 2f).SetLoops(-1);
            mFingerBtn.DOFade(0, 2f).SetLoops(-1);
        }
    }

    /// <summary>
    /// Writes the position while a game runs and rollingStatus is 0 or more: a 16-character slice
    /// of the MD5 of luckyHash plus the text, then the text GameDrawMapStart parses. Each block
    /// adds "id,tile,x,y,z," with whole-degree angles.
    /// </summary>
    void GameSaveData()
    {
        if (MainController.instance.gameIsRunning > 0 && rollingStatus >= 0)
        {
            string tData = string.Empty;

            tData += "\n";
            tData += "1.0,";
            tData += "\n";
            tData += string.Format("{0},{1},{2},", MainController.instance.gameIsRunning, level, hintIsUsed);
            tData += "\n";
            for (int i = 0; i < blockData.Count; i++)
            {
                Vector3 tEuler = blockData[i].blockRoll.rollSelf.transform.localEulerAngles;

                tData += string.Format("{0},{1},{2},{3},{4},", i, blockData[i].tileNowId, (int)(tEuler.x),  (int)(tEuler.y),  (int)(tEuler.z));
            }

            tData += "\n";

            string tHash = GlobalHelper.MD5GetString(GlobalGameHelper.luckyHash + tData).Substring(5, 16);
            File.WriteAllText(gameSaveDataPath, tHash + tData);
        }
    }

    /// <summary>
    /// Empties the save rather than deleting it; GameDrawMapStart ignores contents of 50 characters
    /// or fewer.
    /// </summary>
    void GameSaveDataClear()
    {
        File.WriteAllText(gameSaveDataPath, string.Empty);
    }

    /// <summary>
    /// The first tap in state 2 starts music: for music type 1 only if none is playing, for other
    /// types it restarts the game music. Other states above 1 resume music. Both set the game to
    /// state 1.
    /// </summary>
    public void GameOneTap()
    {
        if (MainController.instance.gameIsRunning > 1)
        {
            if (MainController.instance.gameIsRunning == 2)
            {
                if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType > 0)
                {
                    if (SoundManager.instance.soundMusicType == 1)
                    {
                        if (SoundManager.instance.IsMusicOn() == false)
                        {
                            SoundManager.instance.Stop();
                            SoundManager.instance.PlayMusic(SoundManager.instance.beginMusic, true);
                        }
                    }
                    else
                    {
                        SoundManager.instance.Stop();
                        SoundManager.instance.PlayMusic(SoundManager.instance.gameMusic, true);
                    }
                }

            }
            else {
                if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType > 0)
                {
                    SoundManager.instance.ResumeMusic();
                }
            }

            MainController.instance.gameIsRunning = 1;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Restores the static instance if it was cleared.
        if (!instance)
        {
            instance = this;
        }

        // Input is read only in MainScene and only while MainController exists.
        if (!MainController.instance || SceneManager.GetActiveScene().name != "MainScene")
        {
            return;
        }

        if (MainController.instance.gameIsRunning > 0)
        {
            if (MainController.instance.gameIsRunning > 0)
            {
                if (gameMode == 0 || PlayerP2PNet.gameStatus >= 1 && PlayerP2PNet.gameStatus <= 5)
                {
                    if (rollingStatus == 0)
                    {
                        // The drag anchor is set when the button goes down and cleared when it is
                        // released.
                        if (Input.GetMouseButton(0))
                        {
                            if (mouseLastMovePos.x <= -1000)
                            {
                                mouseLastMovePos = Input.mousePosition;
                            }
                        }
                        else
                        {
                            mouseLastMovePos.x = -1000;
                        }
                        
                        // A swipe counts once it passes 50 pixels on either axis, and the larger
                        // axis decides: right 1, left 3, down 2, up 0.
                        if (mouseLastMovePos.x >= 0)
                        {
                            if ((Input.GetMouseButton(0) && Input.touchCount <= 0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved))
                            {
                                int tDirection = -1;

                                float tMoveOffsetX = Input.mousePosition.x - mouseLastMovePos.x;
                                float tMoveOffsetY = Input.mousePosition.y - mouseLastMovePos.y;
                                
                                if (Mathf.Abs(tMoveOffsetX) > 50 || Mathf.Abs(tMoveOffsetY) > 50)
                                {
                                    tDirection = 0;
                                    if (Mathf.Abs(tMoveOffsetX) > Mathf.Abs(tMoveOffsetY))
                                    {
                                        if (tMoveOffsetX > 0)
                                        {
                                            tDirection = 1;
                                        }
                                        else
                                        {
                                            tDirection = 3;
                                        }
                                    }
                                    else if (tMoveOffsetY < 0)
                                    {
                                        tDirection = 2;
                                    }

                                    // In help mode only the expected direction is accepted; a
                                    // wrong swipe keeps the anchor, so dragging further can still
                                    // produce the right one.
                                    if (helpIsShowing && helpStep < rollHintStep.Count)
                                    {
                                        int mNeedStep = rollHintStep[helpStep];
                                        if (tDirection != mNeedStep)
                                        {
                                            tDirection = -1;
                                        }
                                    }

                                    if (tDirection != -1)
                                    {
                                        // rollingStatus 1 blocks swipes until every roll has
                                        // called back; the anchor resets, so the next move needs a
                                        // new drag.
                                        if(GameDrawMove(tDirection, 1)){
                                            rollingStatus = 1;
                                        }
                                        mouseLastMovePos.x = -1000;
                                    }
                                }
                            }
                        }
                    }

                    // Plays the queued move sounds as their timer runs out.
                    if (rollingSoundTotal > 0)
                    {
                        rollingSoundTimer -= Time.deltaTime;

                        if (rollingSoundTimer <= 0)
                        {
                            SoundManager.instance.PlaySound(SoundManager.instance.moveAudio, false, true, 1f);
                            rollingSoundTotal--;
                            if (rollingSoundTotal > 0)
                            {
                                rollingSoundTimer += rollingSpeed;
                            }
                        }
                    }
                }
            }
        }

        if (bgColorTime > 20)
        {
            bgColorTime = 0;
        }
    }

    /// <summary>
    /// Ends a running game: stops the help, clears the save, plays the win or loss sound, records
    /// progress on a win, then either offers a continue or shows the result screen after 1.5 s.
    /// </summary>
    public IEnumerator GameOver()
    {
        if (MainController.instance.gameIsRunning > 0)
        {
            if (helpIsShowing)
            {
                helpIsShowing = false;
                MainController.instance.GamePrepareHide(7);
            }

            GameSaveDataClear();
            hintBtn.gameObject.SetActive(false);

            if (GlobalHelper.AdIsDisable() == 0 && GlobalHelper.GetPlayTimes() > 10)
            {
                GlobalHelper.AdShowBanner();
            }

            MainController.instance.gameIsPrepared = 0;
            MainController.instance.gameIsRunning = -1;
            if (gameOverType == 1 || gameMode > 0 && PlayerP2PNet.instance.gameOverType == 1)
            {
                //	FinishForTrail - Complete Level
                SoundManager.instance.PlaySound(SoundManager.instance.gameOverSuccess, true, true, 1f);
            }
            else
            {
                //	Game Lose
                SoundManager.instance.PlaySound(SoundManager.instance.gameOver, true, true, 1f);
            }

            // Win example: level 7 with levelMax 7 raises levelMax to 8, adds one to TotalLevel
            // and stores level 8 with 0 starts; winning level 3 with levelMax 8 keeps levelMax and
            // its start count.
            if (gameOverType == 1)
            {
                int mNextLevel = level + 1;
                if (levelMax < mNextLevel)
                {
                    levelMax = mNextLevel;
                    int tTotalLevel = PlayerPrefs.GetInt("TotalLevel");
                    tTotalLevel++;
                    GlobalMarketHelper.SubmitScore(2, tTotalLevel);
                    PlayerPrefs.SetInt("TotalLevel", tTotalLevel);
                    PlayerPrefs.Save();

                    MainController.coinTimer = world == 120 ? 5f : 10f;
                }
                else
                {
                    MainController.coinTimer = 5;
                }

                // Past maxLevel the stored level wraps to 1 while levelMax keeps the higher value.
                if (mNextLevel > GlobalGameHelper.maxLevel)
                {
                    mNextLevel = 1;
                }

                GlobalHelper.LevelDataSet(world, mNextLevel, levelMax, (mNextLevel == levelMax ? 0 : levelMaxPlayTimes));
                GlobalGameHelper.GameDataBackUp(world > 119 ? 4 : 2);

                if (level > GlobalGameHelper.submitLevel)
                {
                    GlobalMarketHelper.SubmitScore(1, level);
                }
            }

            // After a loss, from the sixth play on, while earned continues exceed used ones and a
            // video or a coin continue is available, single-player waits 1 s, opens the continue
            // page and stops here.
            if (gameOverType == 0 && GlobalHelper.GetPlayTimes() > 5 && gameContinueTotal > gameContinueTotalNow)
            {
                if (GlobalHelper.AdVideoReady() || GameContinueCanUseCoin() == true)
                {
                    if (gameMode == 0)
                    {
                        if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType == 2)
                        {
                            SoundManager.instance.PauseMusic();
                        }

                        yield return new WaitForSeconds(1f);
                        MainController.instance.GamePrepare(2);
                        yield break;
                    }
                }
            }

            if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType == 2)
            {
                SoundManager.instance.Stop();
            }

            if (gameMode > 0)
            {
                PlayerP2PNet.instance.GameOver();
            }

            
            yield return new WaitForSeconds(1.5f);
            MainController.instance.GamePrepare(1);
            if (gameMode > 0)
            {
                MainController.instance.GamePrepareShow(11);
            }
        }
        else {
            yield return null;
        }

        yield return null;
    }
}
