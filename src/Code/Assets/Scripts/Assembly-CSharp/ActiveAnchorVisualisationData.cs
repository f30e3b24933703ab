/*
 * Value bundle for an active anchor: position, cell, attachment mapping and point, pooled type and
 * transform.
 */
using UnityEngine;

public struct ActiveAnchorVisualisationData
{
    public Vector3 Position;

    public long Cell;

    public RotationKeyAttachmentMapping Data;

    public AttachmentPoint AttachmentPoint;

    public EPooledObjectType AnchorpointType;

    public Transform Transform;
}
