/*
 * Ring of 200 slots indexed by integer time modulo MAX_HISTORY, with HeadTime as the newest time
 * saved. Each slot remembers the time it was last stamped, so GetTime can tell a current entry
 * from an older one left in the same slot. GetForSave stamps a slot, flags the skipped slots with
 * NewRecord, and moves HeadTime forward.
 */
using System;

public class HistoryBufferTimeContainerSeq<T> : IComparable<HistoryBufferTimeContainerSeq<T>> where T : new()
{
    public int Time;
    public T Data;
    /// <summary>
    /// Set on slots claimed by a save or a Clear; nothing shown sets it back to false.
    /// </summary>
    public bool NewRecord;

    public HistoryBufferTimeContainerSeq()
    {
        Data = new T();
    }

    public int CompareTo(HistoryBufferTimeContainerSeq<T> other)
    {
        return Time.CompareTo(other.Time);
    }
}

public class HistoryBufferSeq<T> where T : class, new()
{
    public const int MAX_HISTORY = 200;
    public int HeadTime;
    public HistoryBufferTimeContainerSeq<T>[] Data;

    public HistoryBufferSeq()
    {
        HeadTime = 0;
        Data = new HistoryBufferTimeContainerSeq<T> [MAX_HISTORY + 1];

        for (int i = 0; i < MAX_HISTORY; i++)
        {
            Data[i] = new HistoryBufferTimeContainerSeq<T>();
        }
    }

    public bool HasTime(int time)
    {
        return time >= GetMinTime();
    }

    public int GetMinTime()
    {
        // With HeadTime 500 the oldest readable time is 301, which gives 200 times from 301 to
        // 500.
        return HeadTime - (MAX_HISTORY - 1);
    }

    public T GetTime(int time, bool ignoreErrors = false)
    {
        if (time > HeadTime)
        {
            return null;
        }

        if (!HasTime(time))
        {
            if (ignoreErrors)
            {
                // A caller that ignores errors gets the oldest readable time instead.
                time = HeadTime - MAX_HISTORY + 1;
            }
            else
            {
                throw new Exception("Time too old, not available: " + time + " head: " + HeadTime);
            }
        }

        // Time 450 maps to slot 50; if that slot was last stamped for 250, the result is null.
        HistoryBufferTimeContainerSeq<T> inRange = Data[time % MAX_HISTORY];

        if (inRange.Time != time)
        {
            return null;
        }

        return inRange.Data;
    }

    public HistoryBufferTimeContainerSeq<T> GetForSave(int time)
    {
        if (!HasTime(time))
        {
            throw new Exception("Time too old, not available: " + time + " head: " + HeadTime);
        }

        // A newer time always passes HasTime, since HasTime is measured from the current HeadTime.
        HistoryBufferTimeContainerSeq<T> inRange = Data[time % MAX_HISTORY];

        inRange.Time = time;

        // With head 100, saving 103 flags 101, 102 and 103. Saving a time at or below the head
        // flags nothing. The skipped slots keep their old Time, so GetTime returns null for them.
        for (int i = Math.Max(HeadTime + 1, time - MAX_HISTORY); i <= time; i++)
        {
            Data[i % MAX_HISTORY].NewRecord = true;
        }

        HeadTime = Math.Max(HeadTime, time);

        return inRange;
    }

    public int GetMinTimeAfterSave(int time)
    {
        // The oldest readable time a save of this time would leave.
        return Math.Max(HeadTime, time) - (MAX_HISTORY - 1);
    }


    public void Clear()
    {
        for (int i = 0; i < MAX_HISTORY; i++)
        {
            Data[i].NewRecord = true;
        }

        HeadTime = 0;
    }
}
