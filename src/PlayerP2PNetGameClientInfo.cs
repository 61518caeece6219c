/*
 * Holds one peer client's per-game state and builds its display name, falling back to a numbered
 * guest name.
 */
using UnityEngine;
public class PlayerP2PNetGameClientInfo
{
    public int clientId;           // Client ID
    public string clientIp = string.Empty; // Client IP address
    public string userName = "#";     // User name  「#」始まりは、認証済みユーザー名
    public int userNameType;       // ユーザ名タイプ 認証済みか
    public int activeTime;         // 最終アクティブ時刻
    public int status;             // 状態
    public GameObject stickObject; // prefubからあらかじめ作ったオブジェクトのGameObject
    public int score;               // 得点 ゲーム中の獲得得点で設定すればよい
    public int lastPosId;
    public float lastPosTime;

    // ユーザー名を出力する
    public string getUserName()
    {
        if (userName == string.Empty || userName == "#")
        {
            // Empty or "#" counts as unset; D2 pads clientId to two digits, so 5 gives "#Guest
            // 05".
            return string.Format("#Guest {0:D2}", clientId);
        }
        else
        {
            if (userNameType == 1)
            {
                return userName;
            }
            else
            {
                // Any userNameType other than 1 gets a '#' prefix, so "abc" becomes "#abc".
                return '#' + userName;
            }
        }
    }

}
