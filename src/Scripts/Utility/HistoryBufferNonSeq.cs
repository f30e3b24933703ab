/*
 * Ring of 100 reusable snapshots stamped with double times, with _head at the newest.
 * GetContainerForSave hands back the slot for a time already stored, or advances the head and
 * stamps the next slot for a newer time, overwriting the oldest. FindTime and FindBeforeTime
 * search the ring with BinarySearchCircular, using the shared _compareObject as the search key. A
 * time of -1 marks an unused slot, and lookups turn such slots into null.
 */
using System;
using UnityEngine;

public class HistoryBufferTimeContainerNonSeq<T> : IComparable<HistoryBufferTimeContainerNonSeq<T>> where T : new()
{
    public double Time;
    public T Data;

    public HistoryBufferTimeContainerNonSeq()
    {
        Data = new T();
        Time = -1;
    }

    public int CompareTo(HistoryBufferTimeContainerNonSeq<T> other)
    {
        // double.Epsilon is the smallest positive double, so only identical times compare as equal
        // here.
        if (Math.Abs(Time - other.Time) < double.Epsilon)
            return 0;

        return Time.CompareTo(other.Time);
    }
}

public class HistoryBufferNonSeq<T> where T : IResetable, new()
{
    public const int MAX_HISTORY = 100;

    private int _head;
    public HistoryBufferTimeContainerNonSeq<T>[] Data;
    /// <summary>
    /// Reused as the search key so lookups allocate nothing; every search overwrites its Time.
    /// </summary>
    public HistoryBufferTimeContainerNonSeq<T> _compareObject;

    public HistoryBufferNonSeq()
    {
        _head = 0;
        Data = new HistoryBufferTimeContainerNonSeq<T>[MAX_HISTORY];

        for (int i = 0; i < Data.Length; i++)
        {
            Data[i] = new HistoryBufferTimeContainerNonSeq<T>();
        }

        _compareObject = new HistoryBufferTimeContainerNonSeq<T>();
    }

    public void Clear()
    {
        _head = 0;

        for (int i = 0; i < Data.Length; i++)
        {
            HistoryBufferTimeContainerNonSeq<T> entry = Data[i];
            entry.Time = -1;
            entry.Data.Reset();
        }

        _compareObject.Time = 0;
        _compareObject.Data.Reset();
    }

    public bool FindTime(double time, out HistoryBufferTimeContainerNonSeq<T> upper, out HistoryBufferTimeContainerNonSeq<T> lower)
    {
        _compareObject.Time = time;
        int lowerIndex;
        int upperIndex;

        var exists = this.Data.BinarySearchCircular(_compareObject, _head, out lowerIndex, out upperIndex);

        // An index of -1 or a slot never stamped becomes null.
        lower = lowerIndex == -1 || Data[lowerIndex].Time < 0 ? null : Data[lowerIndex];
        upper = upperIndex == -1 || Data[upperIndex].Time < 0 ? null : Data[upperIndex];

        return exists;
    }

    public T GetForSave(double time)
    {
        HistoryBufferTimeContainerNonSeq<T> result = GetContainerForSave(time);

        // Gives default(T) when no slot can be had, which is null for a reference T.
        if (result == null)
            return default(T);

        return result.Data;
    }

    /// <summary>
    /// A time no newer than the head that the search finds returns its existing slot. A time equal
    /// to the head returns the head. A newer time advances the head: head 5.0 at index 7 with a
    /// save at 5.2 moves to index 8 and stamps 5.2. An older time the search misses gives null.
    /// </summary>
    public HistoryBufferTimeContainerNonSeq<T> GetContainerForSave(double time)
    {
        _compareObject.Time = time;
        int insertIndex;
        int discardIndex;

        if (Data[_head].Time >= time && Data.BinarySearchCircular(_compareObject, _head, out insertIndex, out discardIndex))
        {
            return Data[insertIndex];
        }

        if (Math.Abs(Data[_head].Time - time) < double.Epsilon)
        {
            return Data[_head];
        }

        if (Data[_head].Time < time)
        {
            // Wraps from 99 to 0. The slot's previous Data is not reset, so the caller has to
            // overwrite every field.
            _head = (_head + 1) % MAX_HISTORY;
            HistoryBufferTimeContainerNonSeq<T> toReset = Data[_head];
            toReset.Time = time;
            return toReset;
        }

        return null;
    }

    public double Head()
    {
        return Data[_head].Time;
    }

    public T HeadData()
    {
        return Data[_head].Data;
    }

    public HistoryBufferTimeContainerNonSeq<T> FindBeforeTime(double time)
    {
        // Searches half a time unit earlier: asking for 10.0 probes 9.5.
        _compareObject.Time = time - 0.5;

        int discardIndex;
        int insertIndex;

        Data.BinarySearchCircular(_compareObject, _head, out insertIndex, out discardIndex);

        return insertIndex == -1 ? null : Data[insertIndex];
    }

    public int HeadIndex()
    {
        return _head;
    }
}
