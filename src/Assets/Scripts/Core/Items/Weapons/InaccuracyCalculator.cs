/*
 * TargetDirection always returns Vector3.up, whatever arguments are passed.
 */
using UnityEngine;

public class InaccuracyCalculator
{
    public static Vector3 TargetDirection(Vector3 aimDirection, float recoilDepth, int randomSeed, float movementStability)
    {
        return Vector3.up;
    }
}
