/*
 * Serializable rotated bounds with an optional mask override, a bake flag and a layer.
 */
using System;
using UnityEngine;

[Serializable]
public struct ConstructionVolume
{
    public Quaternion Rotation;

    public Bounds Bounds;

    public bool OverrideMask;

    public LayerMask Mask;

    public bool DontBake;

    public int Layer;
}
