/*
 * Checks how a LuckyBlockRoll die tracks its top face and moves. NewDie makes a die from the
 * player's prefab and turns its face cache off. RollNow applies one roll and completes it at once.
 * The animated test advances game time with Host.Run so that MakeNewRollTo can finish and call
 * back.
 */
using UnityEngine;
using Xunit;

public class DiceTests : GameTest
{
    LuckyBlockRoll NewDie()
    {
        Start("MainScene");
        LuckyBlockRoll mDie = Object.Instantiate(PlayerController.instance.dicePrefab).GetComponent<LuckyBlockRoll>();
        Host.Step();
        // "NO" turns the face cache off, as instant rolls leave it to their caller to clear.
        mDie.rollCachedFace = "NO";
        return mDie;
    }

    void RollNow(LuckyBlockRoll mDie, int mDirection)
    {
        mDie.MakeRollTo(mDirection, 1);
        mDie.MakeRollComplete(true);
    }

    [Fact]
    public void InstantRollsReadTheTopFaceBack()
    {
        LuckyBlockRoll mDie = NewDie();
        Assert.Equal("0,0,0", mDie.GetFaceId());
        RollNow(mDie, 0);
        Assert.Equal("1,0,0", mDie.GetFaceId());
        RollNow(mDie, 2);
        Assert.Equal("0,0,0", mDie.GetFaceId());
        RollNow(mDie, 1);
        Assert.Equal("0,0,3", mDie.GetFaceId());
        // Together with the way-1 roll above, these make four quarter turns the same way, which
        // bring the top face back to 0,0,0.
        for (int i = 0; i < 3; i++) RollNow(mDie, 1);
        Assert.Equal("0,0,0", mDie.GetFaceId());
    }

    [Fact]
    public void AnimatedRollsMoveOneTileAQuarterTurnEach()
    {
        LuckyBlockRoll mDie = NewDie();
        Vector3 mStart = mDie.rollSelf.transform.position;
        int mDone = 0;
        mDie.MakeNewRollTo(3, 1, r => mDone++);
        Host.Run(mDie.rollActionSpeed + 0.1f);
        Assert.Equal(1, mDone);
        Assert.Equal("0,0,1", mDie.GetFaceId());
        // The roll in way 3 moved the die one rollWidth towards negative x. The last argument
        // compares to 3 decimal places.
        Assert.Equal(mStart.x - mDie.rollWidth, mDie.rollSelf.transform.position.x, 3);

        // The three steps come from one call, so the callback runs once and mDone goes from 1 to
        // 2. The die has now moved 1 + 3 = 4 widths and made four turns, which shows 0,0,0 again.
        mDie.MakeNewRollTo(3, 3, r => mDone++);
        Host.Run(3 * mDie.rollActionSpeed + 0.1f);
        Assert.Equal(2, mDone);
        Assert.Equal("0,0,0", mDie.GetFaceId());
        Assert.Equal(mStart.x - 4 * mDie.rollWidth, mDie.rollSelf.transform.position.x, 3);
    }
}
