using UnityEngine;

public class PuzzleTileInfo
{
    public int tileId;
    public Vector3 pos;
    public PuzzleBlockInfo block;
    //	walls on the sides 0 up, 1 right, 2 down, 3 left
    public int[] tileBorders = new int[4];
}
