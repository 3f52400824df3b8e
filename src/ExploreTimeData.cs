/*
 * Holds one sailor's exploration timer as start and end ticks and reports the time left against
 * the local clock on each read, either in whole seconds or as a fraction of durationTime.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
[System.Serializable]
public class ExploreTimeData
{
    public int sailorId;
    public long startTicks;
    public long endTicks;
    public int durationTime;
    public UnityAction unityAction;

    public int LeftTotalSeconds
    {
        get
        {
            TimeSpan timeLeft = TimeSpan.FromTicks(endTicks - DateTime.Now.Ticks);
            return (int)timeLeft.TotalSeconds;
        }
    }

    public float LeftTimeRatio
    {
        get
        {
            TimeSpan timeLeft = TimeSpan.FromTicks(endTicks - DateTime.Now.Ticks);
            // Example: durationTime 600 with 150 seconds left gives 0.25; once endTicks has passed
            // the ratio clamps to 0.
            return Mathf.Clamp01((float)(timeLeft.TotalSeconds / durationTime));
        }
    }
}
