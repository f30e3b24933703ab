/*
 * Holds a transform's parent, position and rotation.
 */
using UnityEngine;

public class OriginalGameObjectState
{
    public Transform Parent;
    public Vector3 Position;
    public Quaternion Rotation;
}
