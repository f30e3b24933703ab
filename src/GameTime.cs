/*
 * Splits a time offset in seconds into day, hour, minute and second, and reports the fraction of
 * the current day that has elapsed.
 */
using System;
using UnityEngine;

public struct GameTime
{
    public int Day;
    public ushort Hour;
    public ushort Minute;
    public double Second;
    public double offset;

    public GameTime(double offsetParam)
    {
        offset = offsetParam;
        // The cast applies to offsetParam before dividing; e.g. 90061.5 gives day 1, leaving
        // 3661.5, then hour 1, minute 1 and second 1.5.
        Day = (int)offsetParam / 24 / 60 / 60;
        offsetParam -= Day * 60 * 60 * 24;
        Hour = (ushort)((int)offsetParam / 60 / 60);
        offsetParam -= Hour * 60 * 60;
        Minute = (ushort)((int)offsetParam / 60);
        offsetParam -= Minute * 60;
        Second = offsetParam;
    }

    public float DayPercentage
    {
        get
        {
            // For 90061.5 this is 3661.5 / 86400 ≈ 0.042.
            var value = (float)(offset - Day * 60 * 60 * 24) / 86400f;
            if (float.IsNaN(value))
            {
                return 0;
            }
            return value;
        }
    }

    public override string ToString()
    {
        return string.Format("{0}:{1}:{2} on day {3}", Hour, Minute, Math.Floor(Second), Day);
    }

    public static GameTime operator +(GameTime c1, GameTime c2)
    {
        return new GameTime(c1.offset + c2.offset);
    }
}
