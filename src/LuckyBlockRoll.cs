/*
 * Rolls a cube one quarter turn at a time by rotating a pivot object (rollParent) about a bottom
 * edge of its child (rollSelf), and reads which face is up from the dice's Euler angles. A caller
 * queues rolls with MakeRollTo or MakeNewRollTo, giving a direction index from 0 to 3 and a count.
 * Update then waits out any delay and turns the pivot over rollActionSpeed seconds. After each
 * quarter turn, MakeRollEnd moves the pivot to the new edge and folds its rotation into rollSelf.
 * SetPosId keeps rollPos, rollAngles and rollNowId in step, and Start fills both arrays before any
 * roll.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LuckyBlockRoll : MonoBehaviour
{
    public int rollNowId;
    public int initPosId;
    public int endPosId;

    private float rollTimer;
    private Vector3 rollNowAngle;

    public GameObject rollParent;
    public GameObject rollSelf;
    public GameObject rollDice;

    private float rollActionTimer;

    // 0 = stop, 1 = waiting, 2 = rolling
    public int rollStatus;

    private int rollDirection;
    /// <summary>
    /// Offsets of rollSelf inside rollParent, one per edge index. With rollWidth 1, index 0 is (0,
    /// 0.5, 0.5), so the cube's centre sits half a width above the pivot and half a width along +z.
    /// </summary>
    private Vector3[] rollPos = new Vector3[4];
    /// <summary>
    /// Quarter turn applied to the pivot for each direction index.
    /// </summary>
    private Vector3[] rollAngles = new Vector3[4];
    public float rollWidth = 1f;
    private float rollHalfWidth = 0.5f;
    /// <summary>
    /// Maps each direction to the opposite edge index, so a direction 0 roll starts from pivot 2
    /// and MakeRollEnd leaves it at pivot 0.
    /// </summary>
    private int[] rollTargetFromPosId = new int[4] { 2, 3, 0, 1 };
    public float rollActionSpeed = 1f;
    /// <summary>
    /// Rolls still to perform in the current request.
    /// </summary>
    private int rollLoop = 1;

    private Action<LuckyBlockRoll> rollActionCallBack;

    /// <summary>
    /// Empty means GetFaceId must recompute and may cache the result; "NO" makes every call
    /// recompute.
    /// </summary>
    public string rollCachedFace = string.Empty;


    void Start()
    {
        rollNowAngle = Vector3.zero;

        rollHalfWidth = rollWidth / 2f;

        rollPos[0] = new Vector3(0, rollHalfWidth, rollHalfWidth);
        rollPos[1] = new Vector3(rollHalfWidth, rollHalfWidth, 0);
        rollPos[2] = new Vector3(0, rollHalfWidth, -rollHalfWidth);
        rollPos[3] = new Vector3(-rollHalfWidth, rollHalfWidth, 0);

        rollAngles[0] = new Vector3(90, 0, 0);
        rollAngles[1] = new Vector3(0, 0, -90);
        rollAngles[2] = new Vector3(-90, 0, 0);
        rollAngles[3] = new Vector3(0, 0, 90);
    }

    public void SetDelay(float mTime)
    {
        // A negative timer makes Update hold status 1 until the timer climbs back to 0.
        rollActionTimer = -mTime;
    }

    public void MakeNewRollTo(int mDirection, int mLoop, Action<LuckyBlockRoll> mCallBack = null)
    {
        MakeRollTo(mDirection, mLoop, mCallBack);
        // MakeRollTo keeps the leftover timer; resetting it here starts the new roll fresh instead
        // of partway through a turn.
        rollActionTimer = 0f;
    }

    public void MakeRollTo(int mDirection, int mLoop, Action<LuckyBlockRoll> mCallBack = null)
    {
        // Zero counts as one roll. A negative count never reaches zero in Update, so the cube
        // keeps rolling until MakeRollComplete.
        if (mLoop == 0)
        {
            mLoop = 1;
        }

        // Passing false snaps an active roll to its end but leaves the timer alone and skips
        // endPosId.
        MakeRollComplete(false);

        rollStatus = 1;

        rollDirection = mDirection;
        rollLoop = mLoop;

        rollActionCallBack = mCallBack;
    }

    public void MakeRollComplete(bool mEnd = true)
    {
        if (rollStatus > 0)
        {
            MakeRollEnd();
        }
        if (mEnd)
        {
            rollActionTimer = 0;
            rollStatus = 0;
            // An endPosId below 0 leaves the pivot where the last roll put it.
            if (endPosId > -1 && rollNowId != endPosId)
            {
                SetPosId(endPosId);
            }
        }
    }

    private void MakeRollStart()
    {
        // Moves the pivot to the edge opposite the direction. SetPosId offsets rollParent by the
        // same amount, so the cube itself does not jump.
        SetPosId(rollTargetFromPosId[rollDirection]);
        rollNowAngle = Vector3.zero;

        // Time carried over from the previous turn is applied at once. Example: with speed 1 and a
        // leftover of 0.25, the pivot pre-rotates 22.5 of the 90 degrees, keeping chained rolls at
        // a steady pace.
        if (rollActionTimer > 0 && rollActionTimer < rollActionSpeed)
        {
            rollNowAngle = (rollActionTimer / rollActionSpeed) * rollAngles[rollDirection];
            rollParent.transform.Rotate(rollNowAngle);
        }

        rollStatus = 2;
        if (rollCachedFace != "NO")
        {
            rollCachedFace = string.Empty;
        }
    }

    private void MakeRollEnd()
    {
        // Snaps to the exact final angle so per-frame steps do not accumulate error.
        rollParent.transform.localEulerAngles = rollAngles[rollDirection];
        SetPosId(rollDirection);

        Vector3 mTempDelta = rollPos[rollDirection];
        mTempDelta.y = 0;
        // Moves the pivot one full width along the roll, twice the horizontal part of the offset;
        // with rollWidth 1 and direction 0 that is +1 on z.
        rollParent.transform.localPosition = rollParent.transform.localPosition + (mTempDelta * 2);

        // Zeroing the pivot's rotation while restoring rollSelf's world angles folds the turn into
        // the cube, so the next roll starts from an unrotated pivot.
        Vector3 mTempAngle = rollSelf.transform.eulerAngles;
        rollParent.transform.localEulerAngles = Vector3.zero;
        rollSelf.transform.eulerAngles = mTempAngle;

        rollNowAngle = Vector3.zero;

    }

    public void SetPosId(int mId)
    {
        // Offsets rollParent by the difference between the old and new offsets, so rollSelf keeps
        // its place while its local offset changes.
        Vector3 mTempDelta = rollPos[mId] - rollPos[rollNowId];
        rollParent.transform.localPosition = rollParent.transform.localPosition - mTempDelta;
        rollSelf.transform.localPosition = rollPos[mId];
        rollNowId = mId;
    }

    public void SetDiceAngle(Vector3 mAngle)
    {
        // Clearing also replaces a "NO" value, which turns caching back on.
        rollCachedFace = string.Empty;
        rollDice.transform.eulerAngles = mAngle;
    }

    public Vector3 GetDiceAngle()
    {
        return rollDice.transform.eulerAngles;
    }

    public string GetFaceId()
    {
        string mId = rollCachedFace;
        // A cached value is reused only when it is neither empty nor "NO".
        if (rollCachedFace == string.Empty || (rollCachedFace == "NO"))
        {
            int[] mAngle = new int[3]
            {
                Mathf.RoundToInt(GetDiceAngle().x),
                Mathf.RoundToInt(GetDiceAngle().y),
                Mathf.RoundToInt(GetDiceAngle().z)
            };

            for (int i = 0; i < 3; i++)
            {
                // C# % keeps the sign, so negative angles are wrapped into 0..359 first. Each axis
                // then becomes a quarter-turn index. Example: -90 -> 270 -> 3. A value near 360
                // rounds to 4, which wraps to 0.
                mAngle[i] = mAngle[i] % 360;
                if (mAngle[i] < 0)
                {
                    mAngle[i] += 360;
                }
                mAngle[i] = Mathf.RoundToInt((float)mAngle[i] / 90) % 4;
            }
            // The key is three quarter-turn indices; for example, angles (90, 180, 270) give
            // "1,2,3".
            mId = string.Format("{0},{1},{2}", mAngle[0], mAngle[1], mAngle[2]);
            // Under "NO" the key is returned but never stored.
            if (rollCachedFace == string.Empty)
            {
                rollCachedFace = mId;
            }
        }

        return mId;
    }

    /// <summary>
    /// Builds face lookup data. For each of the 64 quarter-turn combinations, it sets rollSelf's
    /// local angles and picks which of six local axes points highest in world space. The first log
    /// lists each key with its axis index, the second groups the keys by axis index, and rollSelf
    /// is left at (270, 270, 270).
    /// </summary>
    private void DrawFaceData()
    {
        Vector3[] mSelf = new Vector3[6]
        {
            new Vector3(0, 0, -1),
            new Vector3(0, 0, 1),
            new Vector3(0, -1, 0),
            new Vector3(-1, 0, 0),
            new Vector3(1, 0, 0),
            new Vector3(0, 1, 0)
        };

        string mDataForFace = string.Empty;
        string[] mSaveData = new string[6];

        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                for (int k = 0; k < 4; k++)
                {
                    string mTargetStr = string.Format("{0},{1},{2}", i, j, k);
                    rollSelf.transform.localEulerAngles = new Vector3(i * 90, j * 90, k * 90);

                    int mData = 0;
                    float mTemp = -10000;
                    for (int l = 0; l < 6; l++)
                    {
                        Vector3 mTempAngles = rollSelf.transform.TransformVector(mSelf[l]);
                        if (mTempAngles.y > mTemp)
                        {
                            mTemp = mTempAngles.y;
                            mData = l;
                        }
                    }
                    mDataForFace += mTargetStr + "|" + mData + ";";
                    mSaveData[mData] += mTargetStr + "|";
                }
            }
        }
        Debug.Log("mAngleData\n" + mDataForFace.Substring(0, mDataForFace.Length - 1));

        mDataForFace = string.Empty;
        for (int i = 0; i < 6; i++)
        {
            mDataForFace += mSaveData[i].Substring(0, mSaveData[i].Length - 1) + ";";
        }
        Debug.Log("mFaceAngleData\n" + mDataForFace.Substring(0, mDataForFace.Length - 1));
    }

    void Update()
    {
        if (rollStatus > 0)
        {
            rollActionTimer += Time.deltaTime;
            if (rollStatus == 1)
            {
                if (rollActionTimer >= 0)
                {
                    MakeRollStart();
                }
                return;
            }
            else if (rollStatus == 2)
            {
                bool mRollEnd = false;

                // Each frame adds a slice proportional to deltaTime. On the frame that passes
                // rollActionSpeed, the exact remainder to rollAngles is used instead, and the
                // surplus time stays in the timer for the next turn.
                Vector3 mTheAngle = rollAngles[rollDirection] * Time.deltaTime / rollActionSpeed;
                if (rollActionTimer >= rollActionSpeed)
                {
                    mTheAngle = rollAngles[rollDirection] - rollNowAngle;
                    rollActionTimer -= rollActionSpeed;
                    mRollEnd = true;
                }
                rollNowAngle = rollNowAngle + mTheAngle;
                rollParent.transform.Rotate(mTheAngle);

                if (mRollEnd)
                {
                    MakeRollEnd();
                    bool mTheNext = true;
                    // The callback fires only when a positive count runs out; MakeRollComplete
                    // never calls it.
                    if (rollLoop > 0)
                    {
                        rollLoop--;
                        if (rollLoop <= 0)
                        {
                            rollStatus = 0;
                            if (rollActionCallBack != null)
                            {
                                rollActionCallBack(this);
                            }
                            mTheNext = false;
                        }
                    }

                    if (mTheNext)
                    {
                        // Starts the next turn right away, using the carried-over time.
                        MakeRollStart();
                    }

                }

            }


        }

    }

}
