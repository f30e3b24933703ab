/*
 * Damped spring that pulls CurrentValue toward TargetValue. Update advances the offset from the
 * target and Velocity by one fourth-order Runge–Kutta step, and Acceleration supplies
 * -(Stiffness/Mass)·offset - (Damping/Mass)·velocity.
 */
using System;
using UnityEngine;

[Serializable]
public class SpringVector3
{
    public float Mass = 1f;
    public float Damping = 35f;
    public float Stiffness = 300f;
    public Vector3 CurrentValue;
    public Vector3 TargetValue;
    public Vector3 Velocity;

    public SpringVector3()
    {
    }

    public SpringVector3(Vector3 initialValue)
    {
        CurrentValue = initialValue;
        TargetValue = initialValue;
    }

    /// <summary>
    /// Samples the derivative at the start, twice at the midpoint and once at the end, then weights
    /// them 1, 2, 2, 1 over six. With the defaults, an offset of 1 at rest starts at acceleration
    /// -300. Mass must be non-zero.
    /// </summary>
    public void Update(float deltaTime)
    {
        Vector3 x = CurrentValue - TargetValue;
        Vector3 v = Velocity;

        Vector3 ax = v;
        Vector3 av = Acceleration(x, v);
        Vector3 bx = v + av * (deltaTime * 0.5f);
        Vector3 bv = Acceleration(x + ax * (deltaTime * 0.5f), bx);
        Vector3 cx = v + bv * (deltaTime * 0.5f);
        Vector3 cv = Acceleration(x + bx * (deltaTime * 0.5f), cx);
        Vector3 dx = v + cv * deltaTime;
        Vector3 dv = Acceleration(x + cx * deltaTime, dx);

        x += (ax + (bx + cx) * 2f + dx) * (deltaTime / 6f);
        Velocity = v + (av + (bv + cv) * 2f + dv) * (deltaTime / 6f);
        CurrentValue = TargetValue + x;
    }

    private Vector3 Acceleration(Vector3 x, Vector3 v)
    {
        return x * (-Stiffness / Mass) - v * (Damping / Mass);
    }
}
