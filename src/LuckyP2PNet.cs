/*
 * Talks to the 1v1 server over one TCP connection using text lines. Commands go through
 * SocketSendLine, which writes when connected and otherwise queues the line and starts a connect.
 * A background thread turns the connection into queued lines, including OPEN, FAIL and CLOSED, and
 * Update hands them to SocketLine on the main thread. roomWanted and gameRoomId tie the server's
 * news to MainController's pages. Each new connection gets a fresh queue, so lines from a dropped
 * connection are never handled.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;

/// <summary>
/// Connection to the game server for 1v1 play: public matching, private rooms and messages to the
/// others in the room. Lines are read on a background thread and handled in Update.
/// </summary>
public class LuckyP2PNet : MonoBehaviour
{
    public static LuckyP2PNet instance;
    public static string gameServerAddress = "127.0.0.1:7777";

    public int gameMatchType;               // 0 public, 1 private room
    public bool privateGameIsHost;
    public string privateGameLastRoomId = string.Empty;
    public bool gameFindingGameServer;
    public List<PlayerP2PNetGameClientInfo> clientInfos = new List<PlayerP2PNetGameClientInfo>();   // the others in the room
    public PlayerP2PNetGameClientInfo clientSelf = new PlayerP2PNetGameClientInfo();
    public string gameRoomId = string.Empty;

    // 0 none, 1 connecting, 2 connected
    int socketStatus;
    // True from a FIND / CREATE / JOIN until this player leaves, so late room news are ignored.
    bool roomWanted;
    TcpClient socketClient;
    StreamWriter socketWriter;
    ConcurrentQueue<string> socketLines = new ConcurrentQueue<string>();
    /// <summary>
    /// Lines requested before the connection opened. They are resent in order on OPEN and dropped
    /// when the connection fails or the player leaves.
    /// </summary>
    List<string> socketPending = new List<string>();

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (!MainController.instance) return;
        string tLine;
        var tLines = socketLines;
        // The loop stops if a handled line closed the socket and replaced the queue, so the rest
        // of the old connection's lines are left unread.
        while (tLines == socketLines && tLines.TryDequeue(out tLine))
        {
            SocketLine(tLine);
        }

        // Pages 0 and 8 are outside any room: being there means this player left the room or the search.
        int tPage = MainController.instance.gamePageId;
        // For example, a player who backs out to page 8 while a search is running has LEAVE sent
        // on the next frame.
        if (roomWanted && (tPage == 0 || tPage == 8))
        {
            GameLeaveRoom();
        }
    }

    void OnDestroy()
    {
        SocketClose();
    }

    public void GameFindPublic()
    {
        gameMatchType = 0;
        RoomReset(true);
        gameFindingGameServer = true;
        SocketSendLine("FIND");
    }

    public void GameCreateRoom()
    {
        gameMatchType = 1;
        privateGameIsHost = true;
        RoomReset(true);
        SocketSendLine("CREATE");
        // The room page is shown before the server has answered; the ROOM reply then fills it in.
        PlayerP2PNet.instance.ShowRoom();
    }

    public void GameJoinRoom()
    {
        string tRoomId = PlayerP2PNet.instance.privateGameJoinRoomIDText.text.Trim();
        // An empty id, or one containing a space, is refused here; a space would put more than one
        // word after JOIN.
        if (tRoomId == string.Empty || tRoomId.Contains(" "))
        {
            GlobalHelper.PopMsgWithTitle("Type the room id first.", "1v1");
            return;
        }
        gameMatchType = 1;
        privateGameIsHost = false;
        RoomReset(true);
        SocketSendLine("JOIN " + tRoomId);
    }

    // After a private match the room is still there: back to the room page (a new room if it is gone).
    public void GameReCreatedRoom()
    {
        MainController.instance.GamePrepare(10);
        if (roomWanted && gameRoomId != string.Empty)
        {
            PlayerP2PNet.instance.ShowRoom();
        }
        else
        {
            GameCreateRoom();
        }
    }

    public void GameJoinedRoom()
    {
        if (roomWanted && gameRoomId != string.Empty)
        {
            MainController.instance.GamePrepare(10);
            PlayerP2PNet.instance.ShowRoom();
        }
        else
        {
            MainController.instance.GamePrepare(9);
            // Without a current room, the last private room id is put back into the join field and
            // joined again.
            PlayerP2PNet.instance.privateGameJoinRoomIDText.text = privateGameLastRoomId;
            GameJoinRoom();
        }
    }

    public void GameShareRoomID()
    {
        if (gameMatchType == 1 && gameRoomId != string.Empty)
        {
            PlatformServices.Share.ShareText("Join my 1v1 room: " + gameRoomId);
        }
    }

    public void GameStartMatch()
    {
        SocketSendLine("START");
    }

    public void GameLeaveRoom()
    {
        if (socketStatus == 2)
        {
            SocketSendLine("LEAVE");
        }
        // Pending lines are dropped, so a FIND or JOIN still waiting for the connection is never
        // sent.
        socketPending.Clear();
        RoomReset(false);
    }

    // msg "-10": this guest leaves the room; other messages go to clientId (-1: all the others) with data.
    public void SocketSend(string msg, int clientId, string data)
    {
        if (msg == "-10")
        {
            GameLeaveRoom();
            return;
        }
        // For example, SocketSend("roll", 9, "") sends "SEND 9 roll"; TrimEnd removes the trailing
        // space that empty data leaves.
        SocketSendLine(string.Format("SEND {0} {1} {2}", clientId, msg, data).TrimEnd());
    }

    void RoomReset(bool mWanted)
    {
        roomWanted = mWanted;
        gameFindingGameServer = false;
        gameRoomId = string.Empty;
        clientInfos.Clear();
    }

    void SocketSendLine(string mLine)
    {
        if (socketStatus == 2)
        {
            try
            {
                socketWriter.WriteLine(mLine);
                return;
            }
            catch (Exception)
            {
                SocketClose();
            }
        }
        // When not connected, or when the write failed, the line waits and a connect starts.
        // SocketConnect does nothing if a connect is already under way.
        socketPending.Add(mLine);
        SocketConnect();
    }

    void SocketConnect()
    {
        if (socketStatus != 0) return;
        socketStatus = 1;
        // Each connection writes to its own queue, and the thread keeps that reference. Once
        // SocketClose swaps in a new queue, the old thread's lines reach nothing that Update
        // reads.
        var tLines = new ConcurrentQueue<string>();
        socketLines = tLines;
        // gameServerAddress must have the form host:port. The port is parsed inside the thread's
        // try block, so a bad value ends as FAIL.
        string[] tAddress = gameServerAddress.Split(':');
        new Thread(() =>
        {
            var tClient = new TcpClient();
            try
            {
                // A connect that takes longer than 3000 ms counts as a failure.
                if (!tClient.ConnectAsync(tAddress[0], int.Parse(tAddress[1])).Wait(3000)) throw new TimeoutException();
            }
            catch (Exception)
            {
                tClient.Close();
                tLines.Enqueue("FAIL");
                return;
            }
            socketClient = tClient;
            tLines.Enqueue("OPEN");
            try
            {
                var tReader = new StreamReader(tClient.GetStream());
                string tLine;
                while ((tLine = tReader.ReadLine()) != null)
                {
                    tLines.Enqueue(tLine);
                }
            }
            catch (Exception) { }
            // Enqueued when the server ends the stream or when the read throws.
            tLines.Enqueue("CLOSED");
        }) { IsBackground = true }.Start();
    }

    void SocketClose()
    {
        socketStatus = 0;
        socketLines = new ConcurrentQueue<string>();
        if (socketClient != null) socketClient.Close();
        socketClient = null;
    }

    void SocketLine(string mLine)
    {
        string[] tWords = mLine.Split(new[] { ' ' }, 2);
        string tRest = tWords.Length > 1 ? tWords[1] : string.Empty;
        int tPage = MainController.instance.gamePageId;
        switch (tWords[0])
        {
            case "OPEN":
                socketStatus = 2;
                // The writer flushes every line and ends it with \n. The pending lines are copied
                // first, because SocketSendLine can add to the list again if a write fails.
                socketWriter = new StreamWriter(socketClient.GetStream()) { AutoFlush = true, NewLine = "\n" };
                var tPending = new List<string>(socketPending);
                socketPending.Clear();
                foreach (var tLine in tPending) SocketSendLine(tLine);
                break;
            case "FAIL":
            case "CLOSED":
                // Both flags are read before SocketClose and RoomReset clear the state they depend
                // on.
                bool tInMatch = PlayerP2PNet.gameStatus >= 1 && PlayerP2PNet.gameStatus <= 5;
                bool tWanted = roomWanted || socketPending.Count > 0;
                SocketClose();
                socketPending.Clear();
                RoomReset(false);
                // The message appears only when the player was waiting on the server or was in a
                // match; a drop while idle passes silently.
                if (tWanted || tInMatch)
                {
                    GlobalHelper.PopMsgWithTitle(tWords[0] == "FAIL" ? "No game server answers at " + gameServerAddress + "." : "The game server closed the connection.", "1v1");
                }
                if (tInMatch)
                {
                    PlayerP2PNet.gameStatus = 0;
                    MainController.instance.gameIsRunning = -1;
                    MainController.instance.GamePrepare(8);
                }
                else if (tPage == 10)
                {
                    MainController.instance.GamePrepare(8);
                }
                break;
            case "ID":
                clientSelf.clientId = int.Parse(tRest);
                break;
            case "ROOM":
                // Room news is ignored once the player has left.
                if (!roomWanted) return;
                string[] tIds = tRest.Split(' ');
                gameRoomId = tIds[0];
                clientInfos.Clear();
                for (int i = 1; i < tIds.Length; i++)
                {
                    int tId = int.Parse(tIds[i]);
                    if (tId != clientSelf.clientId) clientInfos.Add(new PlayerP2PNetGameClientInfo { clientId = tId });
                }
                if (gameMatchType == 1)
                {
                    privateGameLastRoomId = gameRoomId;
                    // The player whose id is listed first becomes host. With its own id 7, "ROOM
                    // R1 7 9" gives clientInfos [9] and makes this player the host.
                    privateGameIsHost = tIds.Length > 1 && tIds[1] == clientSelf.clientId.ToString();
                    if (tPage == 9) MainController.instance.GamePrepare(10);
                }
                PlayerP2PNet.instance.ShowRoom();
                // A room that holds only this player reports that the others have left.
                if (clientInfos.Count == 0) PlayerP2PNet.instance.MatchOthersLeft();
                break;
            case "NOTFOUND":
            case "FULL":
                RoomReset(false);
                GlobalHelper.PopMsgWithTitle("Room " + tRest + (tWords[0] == "FULL" ? " is full." : " was not found."), "1v1");
                // A player on the room page is sent back to the join page.
                if (tPage == 10) MainController.instance.GamePrepare(9);
                break;
            case "START":
                if (!roomWanted) return;
                gameFindingGameServer = false;
                PlayerP2PNet.instance.MatchStart(tRest);
                break;
            case "MSG":
                string[] tMsg = tRest.Split(new[] { ' ' }, 3);
                // "MSG 9 roll 3" calls SocketReceive("roll", 9, "3"); a line that holds only a
                // sender is ignored.
                if (tMsg.Length > 1) PlayerP2PNet.instance.SocketReceive(tMsg[1], int.Parse(tMsg[0]), tMsg.Length > 2 ? tMsg[2] : string.Empty);
                break;
        }
    }
}
