/*
 * Damped spring that moves CurrentValue toward TargetValue, integrated with fourth-order
 * Runge-Kutta on the offset from the target. Each Update advances by deltaTime, and a result
 * outside MinValue to MaxValue is clamped with its velocity set to zero.
 */
using System;
using UnityEngine;

[Serializable]
public class SpringFloat
{
    public float Mass = 1f;
    public float Damping = 35f;
    public float Stiffness = 300f;
    public float MinValue = -0.1f;
    public float MaxValue = 1.1f;
    public float CurrentValue;
    public float TargetValue;
    public float Velocity;

    public SpringFloat()
    {
    }

    public SpringFloat(float initialValue)
    {
        CurrentValue = initialValue;
        TargetValue = initialValue;
    }

    public void Update(float deltaTime)
    {
        RK4Spring(TargetValue, ref CurrentValue, ref Velocity, deltaTime);
    }

    public void RK4Spring(float target, ref float value, ref float velocity, float deltaTime)
    {
        // Working with the offset x from the target makes the spring force -Stiffness/Mass * x,
        // which is zero at the target.
        float x = value - target;
        float v = velocity;

        float ax = v;
        float av = Acceleration(x, v);
        float bx = v + av * deltaTime * 0.5f;
        float bv = Acceleration(x + ax * deltaTime * 0.5f, bx);
        float cx = v + bv * deltaTime * 0.5f;
        float cv = Acceleration(x + bx * deltaTime * 0.5f, cx);
        float dx = v + cv * deltaTime;
        float dv = Acceleration(x + cx * deltaTime, dx);

        x += deltaTime / 6f * (ax + 2f * (bx + cx) + dx);
        v += deltaTime / 6f * (av + 2f * (bv + cv) + dv);

        value = target + x;
        velocity = v;
        // Reaching a limit stops the motion instead of bouncing: with the defaults, a value of 1.2
        // becomes 1.1 with velocity 0.
        if (value < MinValue || value > MaxValue)
        {
            value = Mathf.Clamp(value, MinValue, MaxValue);
            velocity = 0f;
        }
    }

    private float Acceleration(float x, float v)
    {
        return -Stiffness / Mass * x - Damping / Mass * v;
    }
}
