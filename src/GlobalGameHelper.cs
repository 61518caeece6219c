/*
 * Keeps one helper object alive across scene loads and holds shared static settings: store and
 * leaderboard identifiers, screen metrics and small counters. SetCamera puts the main camera in a
 * fixed pose and derives world, pixel and UI sizes that other code reads from the static fields.
 * GameDataBackUp and GameDataBackUpRestore merge progress between PlayerPrefs and the cloud string
 * store of GlobalMarketHelper. Unlock lists are merged as unions, and world maxima and level
 * progress keep the larger value. Level records are read and written through GlobalHelper, and a
 * single hash save follows any level change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.Text;


public class GlobalGameHelper : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake, and set again by Update if it is ever lost.
    /// </summary>
    public static GlobalGameHelper instance;
    public static string luckyHash = "YOUR_HASH_SALT";
    public static string storeGoogleKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
    public static int storeProductTotal = 4;
    public static string marketAppleLeaderBoardPrefix = "fp4.";
    /// <summary>
    /// Static initializers run in text order, so the leaderboard prefix is already set here and
    /// this yields "fp4.p.".
    /// </summary>
    public static string storeProductApplePrefix = marketAppleLeaderBoardPrefix + "p.";
    /// <summary>
    /// The Google prefix wraps the Apple prefix, so product ids on both stores end with the same
    /// suffix.
    /// </summary>
    public static string storeProductGooglePrefix = "com.selrelia." + storeProductApplePrefix;
    public static int[] storeCoinsBuyedTotal = new int[] {
		100,
		1000
	};
    public static string marketHeyzapId = "YOUR_HEYZAP_PUBLISHER_ID";


    public Color[] colors;
    public Color bgColor;

    /// <summary>
    /// Each field ending in 2 holds half of its partner. All of these stay 0 until SetCamera runs.
    /// </summary>
    public static float _height = 0f;
    public static float _height2 = 0f;
    public static float _width = 0f;
    public static float _width2 = 0f;

    public static float _pixelHeight = 0f;
    public static float _pixelHeight2 = 0f;
    public static float _pixelWidth = 0f;
    public static float _pixelWidth2 = 0f;

    public static float _uiHeight = 0f;
    public static float _uiHeight2 = 0f;
    /// <summary>
    /// UI space is a fixed 1024 units wide. SetCamera derives the UI height from the screen's
    /// aspect ratio.
    /// </summary>
    public static float _uiWidth = 1024f;
    public static float _uiWidth2 = 512;
    public static float _uiScale = 1f;
    public static int colorId = 0;
    /// <summary>
    /// Update lowers this by one each frame while it is positive, so a value of 3 reaches 0 after
    /// three frames.
    /// </summary>
    public static int btnClicked = 0;

    public static int maxLevel = 100;
    public static int maxWorld = 119;
    public static int submitLevel = 0;

    public static int coinUnit()
    {
        return 15;
    }

    public static string MarketName()
    {
        return "Match Dice";
    }

    /// <summary>
    /// mType is not read. Android gets the Play link, and every other platform gets the same App
    /// Store link.
    /// </summary>
    public static string MarketUrl(int mType = 0)
    {
		if (Application.platform == RuntimePlatform.Android)
            return "https://play.google.com/store/apps/details?id=com.selrelia.fp4"; 
        if (GlobalHelper.PlatformIsApple())
            return "https://itunes.apple.com/app/apple-store/id0000000000?mt=8"; 
        return "https://itunes.apple.com/app/apple-store/id0000000000?mt=8";
    }
    void Awake()
    {
        // A later copy, for example from reloading the scene that holds it, destroys its own
        // object, so only the first instance survives.
        if (instance)
            DestroyImmediate(gameObject);
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!instance)
            instance = this;
        if (btnClicked > 0)
            btnClicked--;



    }

    /// <summary>
    /// The target pose is always (0,12,12). When mMoveCamera is false the camera is left alone, but
    /// the metrics are still computed from that pose.
    /// </summary>
    public static void SetCamera(bool mMoveCamera = true)
    {
        Vector3 vec3 = Camera.main.transform.position;
        vec3.x = 0;
        vec3.y = 12;
        vec3.z = 12;
        if (mMoveCamera)
        {
            Camera.main.transform.position = vec3;
            Vector3 eulerAngles = Camera.main.transform.localRotation.eulerAngles;
            // Adding target minus current to each angle ends at x=30, y=180, z=0.
            eulerAngles.x = 30 - eulerAngles.x;
            eulerAngles.y = 180 - eulerAngles.y;
            eulerAngles.z = 0 - eulerAngles.z;
            Camera.main.transform.localEulerAngles += eulerAngles;
        }


        // With y=12 and x=0, _height is 24 and _height2 is 12, while _width and _width2 are 0.
        _height = vec3.y * 2;
        _height2 = vec3.y;
        _width = vec3.x * 2;
        _width2 = vec3.x;

        _pixelHeight = Camera.main.pixelHeight;
        _pixelHeight2 = _pixelHeight / 2;
        _pixelWidth = Camera.main.pixelWidth;
        _pixelWidth2 = _pixelWidth / 2;

        // For a 1080x1920 portrait view, _uiHeight is 1920/1080*1024 ≈ 1820.4 and _uiScale is
        // 1024/1080 ≈ 0.948.
        _uiHeight = _pixelHeight / _pixelWidth * _uiWidth;
        _uiHeight2 = _uiHeight / 2;
        _uiScale = 1024f / _pixelWidth;

    }

    /// <summary>
    /// Maps a block id to a group index by searching comma-framed lists. The commas on both sides
    /// stop 1 from matching inside 11. For example, 7 gives 1, 11 gives 3, -1 gives 2, and an
    /// unlisted id such as 13 falls back to 0, the same as id 0.
    /// </summary>
    public static int blockTextureType(int mId)
    {
        string[] lTexType = new string[]{
            ",0,",
            ",5,6,7,8,9,10,12,",
            ",-1,",
            ",1,2,3,4,11,",
        };
        string lIdStr = "," + mId.ToString() + ",";
        for (int i = 0; i < 4; i++)
        {
            if (lTexType[i].IndexOf(lIdStr) > -1)
            {
                return i;
            }
        }

        return 0;

    }

    /// <summary>
    /// mType selects which slice of progress is pushed to the cloud. Values outside 0–4 do nothing.
    /// </summary>
    public static void GameDataBackUp(int mType = 0)
    {
        //解锁材料
        if (mType == 0)
        {
            // Unlocks are stored as a comma-framed list such as ",0,3,". Cloud entries not already
            // present are appended, so local ",0,3," and cloud "0,7" upload ",0,3,7,". PlayerPrefs
            // itself is left unchanged.
            string lUnlockStr = PlayerPrefs.GetString("StickUnlocked", ",0,");
            string lStr = GlobalMarketHelper.CloudGetString("StickUnlocked");
            if (lStr != string.Empty && lStr != null)
            {
                string[] lArray = lStr.Split(',');
                for (int i = 0; i < lArray.Length; i++)
                {
                    if (lArray[i] != string.Empty && lUnlockStr.IndexOf("," + lArray[i] + ",") == -1)
                    {
                        lUnlockStr = lUnlockStr + lArray[i] + ",";
                    }
                }
            }
            GlobalMarketHelper.CloudSaveString("StickUnlocked", lUnlockStr);

            return;
        }
        else if (mType == 1)
        {
            // A missing cloud value counts as 0, and the cloud is only written when the local
            // maximum is higher. int.Parse throws if the cloud text is not a number.
            int lMaxWorld = PlayerPrefs.GetInt("WorldMax");
            int lMaxWorldCloud = 0;
            string lWorldMaxStr = GlobalMarketHelper.CloudGetString("WorldMax");
            if (lWorldMaxStr != string.Empty && lWorldMaxStr != null)
            {
                lMaxWorldCloud = int.Parse(lWorldMaxStr);
            }
            if (lMaxWorldCloud < lMaxWorld)
            {
                GlobalMarketHelper.CloudSaveString("WorldMax", lMaxWorld.ToString());
            }
        }
        else if (mType == 2)
        {

            // Cloud data is first merged into local storage. Then index 1 of each world record
            // from 0 to WorldMax is uploaded as a list with a trailing comma, for example
            // "3,5,1,".
            GameDataBackUpRestore();
            string lStr = string.Empty;
            int lWorldMax = PlayerPrefs.GetInt("WorldMax");
            for (int i = 0; i <= lWorldMax; i++)
            {
                int[] lLvData = GlobalHelper.LevelDataRead(i);
                lStr = lStr + lLvData[1].ToString() + ",";
            }
            GlobalMarketHelper.CloudSaveString("WorldLevelData", lStr);
        }
        else if (mType == 3)
        {
            string lUnlockStr = PlayerPrefs.GetString("WorldUnlocked", ",120,");
            string lStr = GlobalMarketHelper.CloudGetString("WorldUnlocked");
            if (lStr != string.Empty && lStr != null)
            {
                string[] lArray = lStr.Split(',');
                for (int i = 0; i < lArray.Length; i++)
                {
                    if (lArray[i] != string.Empty && lUnlockStr.IndexOf("," + lArray[i] + ",") == -1)
                    {
                        lUnlockStr = lUnlockStr + lArray[i] + ",";
                    }
                }
            }
            GlobalMarketHelper.CloudSaveString("WorldUnlocked", lUnlockStr);
        }
        else if (mType == 4)
        {
            // These slots cover worlds 120 to 125. Indices 0 and 2 are kept so that LevelDataSet
            // can write them back unchanged while only index 1 is raised.
            int[] lLevelIdMax = new int[6];
            int[] lLevelWorld = new int[6];
            int[] lLevelDiff = new int[6];
            bool lChanged = false;
            for (int i = 120; i < 126; i++)
            {

                int[] lLvData = GlobalHelper.LevelDataRead(i);
                int j = i - 120;
                lLevelIdMax[j] = lLvData[1];
                lLevelWorld[j] = lLvData[0];
                lLevelDiff[j] = lLvData[2];
            }

            string lStr = GlobalMarketHelper.CloudGetString("WorldUnlockedLevel");
            if (lStr != string.Empty && lStr != null)
            {
                string[] lArray = lStr.Split(',');
                for (int i = 0; i < lArray.Length; i++)
                {
                    if (lArray[i].Length < 1)
                        continue;
                    // Cloud position i maps to world i+120. Each record is set with the save flag
                    // false, and one hash save follows the loop.
                    if (int.Parse(lArray[i]) > lLevelIdMax[i])
                    {
                        lLevelIdMax[i] = int.Parse(lArray[i]);
                        lChanged = true;
                        GlobalHelper.LevelDataSet(i + 120, lLevelWorld[i], lLevelIdMax[i], lLevelDiff[i], false);
                    }
                }
            }


            if (lChanged)
                GlobalHelper.LevelDataSaveHash();

            // The merged six values are uploaded, so the cloud ends up holding the larger of each
            // pair.
            string lStrSet = string.Empty;
            for (int i = 0; i < 6; i++)
            {
                lStrSet = lStrSet + lLevelIdMax[i] + ",";
            }
            GlobalMarketHelper.CloudSaveString("WorldUnlockedLevel", lStrSet);

        }
    }
    /// <summary>
    /// Works in the opposite direction from GameDataBackUp: it merges cloud data into PlayerPrefs
    /// in four blocks, then flushes once at the end.
    /// </summary>
    public static void GameDataBackUpRestore()
    {
        //解锁材料
        {
            string lUnlockStr = PlayerPrefs.GetString("StickUnlocked", ",0,");
            string lStr = GlobalMarketHelper.CloudGetString("StickUnlocked");
            if (lStr != string.Empty && lStr != null)
            {
                string[] lArray = lStr.Split(',');
                for (int i = 0; i < lArray.Length; i++)
                {
                    if (lArray[i] != string.Empty && lUnlockStr.IndexOf("," + lArray[i] + ",") == -1)
                    {
                        lUnlockStr = lUnlockStr + lArray[i] + ",";
                    }
                }
                // Local storage is written only when the cloud returned a list.
                PlayerPrefs.SetString("StickUnlocked", lUnlockStr);
            }
        }
        //MaxWorld
        {
            int lMaxWorld = PlayerPrefs.GetInt("WorldMax");
            int lMaxWorldCloud = 0;
            string lWorldMaxStr = GlobalMarketHelper.CloudGetString("WorldMax");
            if (lWorldMaxStr != string.Empty && lWorldMaxStr != null)
            {
                lMaxWorldCloud = int.Parse(lWorldMaxStr);
            }
            // The cloud value wins only when it is larger, so local progress is never lowered.
            if (lMaxWorldCloud > lMaxWorld)
            {
                PlayerPrefs.SetInt("WorldMax", lMaxWorldCloud);
            }
        }
        //TotalLevel
        {
            // Read again so that the loop bound includes any world maximum just taken from the
            // cloud.
            int lMaxWorld = PlayerPrefs.GetInt("WorldMax");

            int lTotalLevel = 0;
            bool lChanged = false;
            // Ends as the last cloud index that held a value. The later loop counts worlds beyond
            // it from local records only, and with no cloud data it starts at world 0.
            int j= -1;
            string lWorldLevelData = GlobalMarketHelper.CloudGetString("WorldLevelData");
            if (lWorldLevelData != string.Empty && lWorldLevelData != null)
            {
                string[] lArray = lWorldLevelData.Split(',');
                for (int i = 0; i < lArray.Length; i++)
                {
                    if (i > lMaxWorld)
                        break;
                    if (lArray[i] != string.Empty)
                    {
                        j = i;
                        int lDataCloud = int.Parse(lArray[i]);
                        int[] lLvData = GlobalHelper.LevelDataRead(i);
                        if (lDataCloud > lLvData[1])
                        {
                                GlobalHelper.LevelDataSet(i, lLvData[0], lDataCloud, lLvData[2], false);
                            lChanged = true;
                            // Each world adds its progress minus one to the total. Worlds with
                            // values 3, 1 and 4 give 2+0+3 = 5.
                            lTotalLevel = lTotalLevel + lDataCloud - 1;
                        }
                        else
                        {
                            lTotalLevel = lTotalLevel + lLvData[1] - 1;
                        }

                    }
                }
            }
            if (lChanged)
                GlobalHelper.LevelDataSaveHash();

            for (int i = j + 1; i <= lMaxWorld; i++)
            {
                int[] lLvData = GlobalHelper.LevelDataRead(i);
                lTotalLevel = lTotalLevel + lLvData[1] - 1;
            }
            PlayerPrefs.SetInt("TotalLevel", lTotalLevel);


        }
        //已解锁关卡
        {
            // ",120," is the default when nothing is stored. The merged list is both stored
            // locally and uploaded back.
            string lUnlockStr = PlayerPrefs.GetString("WorldUnlocked", ",120,");
            string lStr = GlobalMarketHelper.CloudGetString("WorldUnlocked");
            if (lStr != string.Empty && lStr != null)
            {
                string[] lArray = lStr.Split(',');
                for (int i = 0; i < lArray.Length; i++)
                {
                    if (lArray[i] != string.Empty && lUnlockStr.IndexOf("," + lArray[i] + ",") == -1)
                    {
                        lUnlockStr = lUnlockStr + lArray[i] + ",";
                    }
                }
                PlayerPrefs.SetString("WorldUnlocked", lUnlockStr);
            }
            GlobalMarketHelper.CloudSaveString("WorldUnlocked", lUnlockStr);
        }
        
        // Writes every change from the blocks above to disk in one call.
        PlayerPrefs.Save();
    }
}
