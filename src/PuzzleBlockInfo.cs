using UnityEngine;

public class PuzzleBlockInfo
{
    public LuckyBlockRoll blockRoll;
    public Vector3 startAngle;
    public int tileStartId;
    public int tileNowId;
    public int blockId;
    //	1 when it touches a die with the same top face
    public int matchStatus;
}
