/*
 * Serializable pair of a spawn position and a range value.
 */
using System;
using UnityEngine;

[Serializable]
public class Spawn
{
    public Vector3 Position;
    public float Range;
}
