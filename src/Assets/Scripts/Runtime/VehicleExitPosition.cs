/*
 * Serializable exit point: a position, plus whether it should be cast down to the ground.
 */
using System;
using UnityEngine;

[Serializable]
public class VehicleExitPosition
{
    public Vector3 Position;
    public bool CastToGround;
}
