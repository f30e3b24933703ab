/*
 * Swizzle helpers: xz and xy reduce a Vector3 to a Vector2, x0z lifts a Vector2 back into the xz
 * plane at height y, and Flatten zeroes y.
 */
using UnityEngine;

public static class VectorExtensions
{
    public static Vector2 xz(this Vector3 vector)
    {
        return new Vector2(vector.x, vector.z);
    }

    public static Vector2 xy(this Vector3 vector)
    {
        return new Vector2(vector.x, vector.y);
    }

    public static Vector3 x0z(this Vector2 vector, float y = 0f)
    {
        return new Vector3(vector.x, y, vector.y);
    }

    public static Vector3 Flatten(this Vector3 vector)
    {
        return new Vector3(vector.x, 0f, vector.z);
    }
}
