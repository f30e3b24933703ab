/*
 * A singleton that keeps debug text lines by index. Lines are stored only while debugging is on,
 * and turning it off empties them.
 */
using System.Collections.Generic;

public class InstantDebug : Singleton<InstantDebug>
{
    public static bool IsDebug;

    public Dictionary<int, string> Lines = new Dictionary<int, string>();

    public void SetData(int index, string text, DebugLoggingLevel level)
    {
        if (!IsDebug)
        {
            return;
        }
        // Writing to an index that already has a line overwrites that line.
        Lines[index] = text;
    }

    public void SetEnabled(bool enabled)
    {
        IsDebug = enabled;
        if (!enabled)
        {
            Lines.Clear();
        }
    }
}
