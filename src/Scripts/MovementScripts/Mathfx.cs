/*
 * Numeric helpers for movement code: tolerance and range tests, the lead to aim ahead of a moving
 * target, wrapping angles into 0 to 360, an ease-out curve, a random sign, and velocity clipping
 * against a surface.
 */
using UnityEngine;

public static class Mathfx
{
    public static bool Approx(float value, float about, float range)
    {
        // Strictly less than, so a difference equal to range fails and a range of 0 never matches.
        return Mathf.Abs(value - about) < range;
    }

    public static bool Approx(double value, double about, double range)
    {
        return System.Math.Abs(value - about) < range;
    }

    public static bool Approx(Vector3 value, Vector3 about, float range)
    {
        // Squared lengths skip a square root; range is squared, so its sign does not matter.
        return (value - about).sqrMagnitude < range * range;
    }

    public static bool Between(float value, float min, float max)
    {
        return value >= min && value <= max;
    }

    // Offset from the target's position to aim at so that something launched from origin at speed meets the
    // target moving at targetVelocity; the offset is limited to leadMax.
    public static Vector3 CalculateInterceptCourse(Vector3 targetPosition, Vector3 targetVelocity, Vector3 origin, float speed, float leadMax)
    {
        if (speed <= 0f)
        {
            return Vector3.zero;
        }
        Vector3 offset = targetPosition - origin;
        // Meeting at time t means |offset + targetVelocity t| = speed t, which expands to a t² + b
        // t + c = 0 with these three terms.
        float a = Vector3.Dot(targetVelocity, targetVelocity) - speed * speed;
        float b = 2f * Vector3.Dot(offset, targetVelocity);
        float c = Vector3.Dot(offset, offset);
        float time = -1f;
        // Equal speeds make the equation linear, t = -c / b, which is positive only when the
        // target is closing in (b negative).
        if (Mathf.Abs(a) < 0.0001f)
        {
            if (Mathf.Abs(b) > 0.0001f)
            {
                time = -c / b;
            }
        }
        else
        {
            float discriminant = b * b - 4f * a * c;
            if (discriminant >= 0f)
            {
                float root = Mathf.Sqrt(discriminant);
                float t1 = (-b - root) / (2f * a);
                float t2 = (-b + root) / (2f * a);
                time = Mathf.Min(t1, t2);
                if (time < 0f)
                {
                    time = Mathf.Max(t1, t2);
                }
            }
        }
        if (time < 0f)
        {
            // Fallback when no non-negative time exists: straight travel time, e.g. a distance of
            // 10 at speed 5 gives 2.
            time = offset.magnitude / speed;
        }
        return Vector3.ClampMagnitude(targetVelocity * time, leadMax);
    }

    public static float Clamp360(float angle)
    {
        // % keeps the sign, so -30 stays -30 here and becomes 330 below.
        angle %= 360f;
        if (angle < 0f)
        {
            angle += 360f;
        }
        return angle;
    }

    public static float EaseOutCurve(float value)
    {
        return Mathf.Sin(value * Mathf.PI * 0.5f);
    }

    public static float Flip()
    {
        return Random.value > 0.5f ? 1f : -1f;
    }

    // Clips a velocity against a plane (Quake's PM_ClipVelocity): removes the part along the normal, scaled by overbounce.
    public static Vector3 QuakeClip(this Vector3 velocity, Vector3 normal, float overbounce)
    {
        float backoff = Vector3.Dot(velocity, normal);
        if (backoff < 0f)
        {
            backoff *= overbounce;
        }
        else
        {
            backoff /= overbounce;
        }
        return velocity - normal * backoff;
    }
}
