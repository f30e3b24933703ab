/*
 * String extension methods that send text to a numbered slot of the InstantDebug display when that
 * singleton exists and the build is not headless; otherwise the text is dropped. The shorter Dump
 * overloads all write to slot 0 with the given level.
 */
using UnityEngine;

public static class DebugHelper
{
    public enum Type
    {
        ConstructionSystem
    }

    /// <summary>
    /// With only text given this writes to slot 0 at INFO level, so "ready".Dump() acts like
    /// "ready".Dump(0, DebugLoggingLevel.INFO).
    /// </summary>
    public static void Dump(this string text, int index = 0, DebugLoggingLevel level = DebugLoggingLevel.INFO)
    {
        if (Singleton<InstantDebug>.HasInstance() && !Singleton<GameManager>.Instance.HeadlessBuild)
        {
            Singleton<InstantDebug>.Instance.SetData(index, text, level);
        }
    }

    public static void Dump(this string text, DebugLoggingLevel level)
    {
        Dump(text, 0, level);
    }

    public static void Dump(this string text, Type type, DebugLoggingLevel level)
    {
        Dump(text, 0, level);
    }

    public static void Dump(this string text, DumpType type, DebugLoggingLevel level)
    {
        Dump(text, 0, level);
    }

    public static void DrawCube(Vector3 origin, Vector3 extents, Quaternion rotation, Color color, float duration = 0f)
    {
    }

    public static void DrawCapsule(Vector3 start, Vector3 end, float radius, Quaternion rotation, Color color, float duration)
    {
    }

    public static void DrawSphere(Vector3 origin, Quaternion rotation, float radius, Color color, float duration)
    {
    }

    public static void DrawCircle(Vector3 origin, float radius, Quaternion rotation, Color color, float duration)
    {
    }

    public static void DrawCircle(Vector3 origin, float radius, Quaternion rotation, float startAngle, float endAngle, Color color, float duration)
    {
    }
}
