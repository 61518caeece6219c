/*
 * AddScore adds to the score and passes the new total to ScoreUpdated subscribers, while Reset
 * sets it back to zero without notifying them. Awake makes the latest instance the static
 * instance.
 */
using UnityEngine;
using System;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager instance;
    //	called with the new score
    public static Action<int> ScoreUpdated;

    public int Score
    {
        private set;
        get;
    }

    void Awake()
    {
        instance = this;
    }

    public void AddScore(int mAdd)
    {
        Score += mAdd;
        if (ScoreUpdated != null)
        {
            ScoreUpdated(Score);
        }
    }

    public void Reset()
    {
        Score = 0;
    }
}
