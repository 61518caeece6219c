using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// MainScene's 1v1 part: page 8 (1v1 menu), page 9 (join room), page 10 (room, also shown while a
/// public match is looked for), overlay 11 (opponents) and the object "P2P" with the network scripts.
/// </summary>
public static class P2PLayout
{
    static Button Btn(GameObject mPage, string mName, string mLabel, int mBtnId, int mPageId = -1)
    {
        Button mBtn = Ui.Btn(mName, mPage, mBtnId, 0, mPageId);
        mBtn.transform.Find("Text").GetComponent<Text>().text = mLabel;
        return mBtn;
    }

    public static void Build(GameObject page8, GameObject page9, GameObject page10, GameObject overlay11)
    {
        Ui.Label("Title8", page8, "1v1 Online");
        Btn(page8, "Public", "Public Match", 100);
        Btn(page8, "Private", "Private Room", 101);
        Btn(page8, "Menu8", "Menu", 0, 0);

        Ui.Label("Title9", page9, "Private Room");
        Btn(page9, "CreateRoom", "Create Room", 102);
        InputField mRoomId = Ui.Field("RoomId", page9);
        Btn(page9, "JoinRoom", "Join Room", 103);
        Btn(page9, "Back9", "Back", 99);

        GameObject mP2P = new GameObject("P2P");
        mP2P.AddComponent<LuckyP2PNet>();
        PlayerP2PNet mPlayer = mP2P.AddComponent<PlayerP2PNet>();
        mPlayer.privateGameJoinRoomIDText = mRoomId;
        mPlayer.roomIdText = Ui.Label("RoomIdText", page10, "Room");
        mPlayer.roomPlayersText = Ui.Label("RoomPlayers", page10);
        mPlayer.privateRoomButtons = new[] { Btn(page10, "ShareRoom", "Share Room Id", 104).gameObject, Btn(page10, "StartMatch", "Start", 105).gameObject };
        // Leave opens page 8 (pageId 8: stop the search); LuckyP2PNet leaves the room there, for host and guest alike.
        Btn(page10, "Leave", "Leave", 0, 8);
        mPlayer.opponentNamesText = Ui.Label("Opponents", overlay11);
    }
}
