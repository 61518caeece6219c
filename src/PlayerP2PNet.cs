using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The match side of 1v1 play: starts both players on the board the server's seed gives, ends the
/// match for the others when this player wins, and shows the room and the opponents.
/// </summary>
public class PlayerP2PNet : MonoBehaviour
{
    public static PlayerP2PNet instance;
    // 0 none; 1..5 in a match, when swipes count
    public static int gameStatus;
    // 1: this player won the match
    public int gameOverType;
    // A match board has world -1 (no score target) and this level, for both players alike.
    public int matchLevel = 1;

    public InputField privateGameJoinRoomIDText;
    public Text roomIdText;
    public Text roomPlayersText;
    public Text opponentNamesText;
    public GameObject[] privateRoomButtons;

    void Awake()
    {
        instance = this;
    }

    public void PublicFindGame()
    {
        PlayerController.instance.gameMode = 1;
        gameStatus = 0;
        MainController.instance.GamePrepare(10);
        LuckyP2PNet.instance.GameFindPublic();
        ShowRoom();
    }

    public void PrivateGameStart()
    {
        var tNet = LuckyP2PNet.instance;
        if (tNet.gameMatchType != 1) return;
        if (!tNet.privateGameIsHost)
        {
            GlobalHelper.PopMsgWithTitle("The room's host starts the match.", "1v1");
        }
        else if (tNet.clientInfos.Count == 0)
        {
            GlobalHelper.PopMsgWithTitle("Wait for a friend to join the room.", "1v1");
        }
        else
        {
            tNet.GameStartMatch();
        }
    }

    public void MatchStart(string mSeed)
    {
        if (gameStatus >= 1 && gameStatus <= 5) return;
        var tPlayer = PlayerController.instance;
        tPlayer.gameMode = 1;
        // A match saves as world -1, never into the single-player game, and never resumes a match
        // that a closed server left there; GameOver points the save back at the single-player world.
        int tWorld = PlayerPrefs.GetInt("World", 0);
        PlayerPrefs.SetInt("World", -1);
        tPlayer.GameGetLevelData();
        PlayerPrefs.SetInt("World", tWorld);
        File.Delete(Application.persistentDataPath + "/LevelWorld_-1.txt");
        tPlayer.levelSeeds = mSeed;
        PlayerController.level = matchLevel;
        gameOverType = 0;
        gameStatus = 1;
        MainController.instance.gameIsRunning = -1;
        tPlayer.GameStart();
        opponentNamesText.text = "vs " + Names(false);
    }

    // PlayerController.GameOver calls this at the end of a match; the winner tells the others.
    public void GameOver()
    {
        if (gameStatus == 0) return;
        gameStatus = 0;
        if (PlayerController.instance.gameOverType == 1)
        {
            gameOverType = 1;
            LuckyP2PNet.instance.SocketSend("-20", -1, string.Empty);
        }
        PlayerController.instance.GameGetLevelData();
    }

    // Messages of the others in the room: "-20" the sender matched all dice first.
    public void SocketReceive(string mMsg, int mClientId, string mData)
    {
        if (mMsg == "-20") MatchEnd(0);
    }

    // Everybody else left during the match: this player wins.
    public void MatchOthersLeft()
    {
        MatchEnd(1);
    }

    void MatchEnd(int mOverType)
    {
        if (gameStatus < 1 || gameStatus > 5 || MainController.instance.gameIsRunning < 1) return;
        gameOverType = mOverType;
        PlayerController.instance.gameOverType = 0;
        PlayerController.instance.StartCoroutine(PlayerController.instance.GameOver());
    }

    public void ShowRoom()
    {
        var tNet = LuckyP2PNet.instance;
        if (tNet.gameMatchType == 0)
        {
            roomIdText.text = tNet.gameRoomId == string.Empty ? "Looking for an opponent..." : "Opponent found";
        }
        else
        {
            roomIdText.text = "Room " + (tNet.gameRoomId == string.Empty ? "..." : tNet.gameRoomId);
        }
        roomPlayersText.text = Names(true);
        foreach (var tBtn in privateRoomButtons) tBtn.SetActive(tNet.gameMatchType == 1);
    }

    string Names(bool mWithSelf)
    {
        var tNames = new List<string>();
        if (mWithSelf) tNames.Add(LuckyP2PNet.instance.clientSelf.clientId > 0 ? LuckyP2PNet.instance.clientSelf.getUserName() + " (you)" : "you");
        foreach (var tInfo in LuckyP2PNet.instance.clientInfos) tNames.Add(tInfo.getUserName());
        return string.Join("\n", tNames);
    }
}
