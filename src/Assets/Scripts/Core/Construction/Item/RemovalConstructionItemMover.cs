/*
 * Targeting for the removal tool. Each UpdateGhostData call casts from the eye and resolves a
 * removal cell from either a hit static structure or a dynamic structure proxy. It moves this
 * object there, feeds the optional visualiser the target's mesh, and sends the position to the
 * server by RPC. The server copy stores that position in UpdatePositionAbsolute, and
 * GetTargetAttachmentPoint hands it to RemovalConstructionItem. The index methods return zero or
 * do nothing.
 */
using System;
using Assets.Scripts.Core;
using UnityEngine;

public class RemovalConstructionItemMover : HurtMonoBehavior, IConstructionPrefabMover
{
    private AttachmentPoint _removalPoint;
    private IConstructionPrefabVisualiser _visualiser;
    /// <summary>
    /// Given to the visualiser as its offset scale override each time a new target mesh is shown.
    /// </summary>
    public float ScaleOverride = - 0.02f;

    public void Awake()
    {
        _visualiser = gameObject.GetComponentByInterface<IConstructionPrefabVisualiser>();

        // Equals(null) also catches a destroyed Unity object that is still referenced through the
        // interface.
        if (_visualiser != null && _visualiser.Equals(null) == false)
        {
            _visualiser.Reset();
        }
    }

    public void MoveToAttachmentPoint(Vector3 position, Quaternion rotation, bool useSpring)
    {
        transform.position = position;
        transform.rotation = rotation;
    }

    public void UpdateGhostData(Vector3 eyePosition, Vector3 direction)
    {
        RaycastHit hit;
        // Reach is 5 units. A miss resets the target, and the RPC below still sends the reset
        // point.
        if (!Physics.Raycast(eyePosition, direction, out hit, 5f, 4259840))
        {
            Reset();
        }
        else if (hit.collider.gameObject.layer == 22)
        {
            AttachmentData data = StructureManager.GetAttachment(new HitInfo(hit));

            if (data != null)
            {
                // The removal cell is converted back to a world position, so the target snaps to
                // the cell rather than to the hit point.
                long cell = data.GetRemovalPointFromAttachmentData(false);
                _removalPoint.Position = cell.GetVectorFromCell();
                MoveToAttachmentPoint(_removalPoint.Position, data.ObjectRotation, false);

                if (_visualiser != null && _visualiser.Equals(null) == false)
                {
                    InvalidateVisualisation(data);
                }

                Debug.DrawLine(eyePosition, hit.point, Color.green);
                DebugHelper.DrawCube(_removalPoint.Position, Vector3.one * .125f, Quaternion.identity, Color.green, 0f);
            }
            else
            {
                Reset();
                Debug.DrawLine(eyePosition, hit.point, Color.red);
            }
        }
        else
        {
            DynamicStructureProxy proxy = hit.collider.GetComponentInParent<DynamicStructureProxy>();

            // A hit with no proxy leaves the previous target in place, and that target is still
            // sent to the server.
            if (proxy != null)
            {
                long cell = proxy.GetRemovalCell();
                Vector3 pos = cell.GetVectorFromCell();
                _removalPoint.Position = pos;
                MoveToAttachmentPoint(pos, proxy.transform.rotation, false);

                if (_visualiser != null && _visualiser.Equals(null) == false)
                {
                    _visualiser.Reset();
                    // The proxy's mesh offset is given relative to the removal point, measured
                    // from the proxy's own position.
                    InvalidateVisualisation(proxy.Visualisation, pos - proxy.transform.position, proxy.transform.rotation);
                }
            }
        }

        // Sent on every call, whether or not a new target was found.
        RPC("UpdatePositionAbsolute", uLink.RPCMode.Server, _removalPoint.Position, _removalPoint.Rotation);
        // Shows the ownership cell around the eye position, not around the target.
        Singleton<ConstructionManager>.Instance.VisualizeOwnershipCell(eyePosition.GetOwnershipCell(), eyePosition.y);
    }

    private void InvalidateVisualisation(MeshTransform visualisation, Vector3 removalPointPos, Quaternion rot)
    {
        MeshTransform clonedTransform = visualisation;
        // Subtracting the removal point's offset makes the mesh draw relative to this object,
        // which sits at the removal point.
        clonedTransform.Offset -= removalPointPos;

        _visualiser.SetOffsetScaleOverride(ScaleOverride);
        _visualiser.SetAttachment(clonedTransform);
    }

    private void InvalidateVisualisation(AttachmentData attachmentData)
    {
        ConstructionAttachmentProperties attachmentProperties =
            attachmentData.Prefab.GetConstructionAttachmentProperties();
        MeshTransform clonedTransform = attachmentProperties.PrefabVisualisation;
        Vector3 removalPointPos = attachmentData.Prefab.GetRemovalPoint().Value.Position;
        // Same offset shift as the proxy overload, using the prefab's removal point position.
        clonedTransform.Offset -= removalPointPos;

        _visualiser.SetOffsetScaleOverride(ScaleOverride);
        _visualiser.SetAttachment(clonedTransform);
    }



    public AttachmentPoint GetTargetAttachmentPoint()
    {
        return _removalPoint;
    }

    public void Reset()
    {
        // Clears the target to a default point, moves this object to the origin and clears the
        // visualiser.
        _removalPoint = new AttachmentPoint();
        MoveToAttachmentPoint(Vector3.zero, Quaternion.identity, false);

        if (_visualiser != null && _visualiser.Equals(null) == false)
        {
            _visualiser.Reset();
        }
    }

    public int GetCurrentLocalAttachmentIndex()
    {
        return 0;
    }

    public int GetAttachmentIndex()
    {
        return 0;
    }

    public void IncrementLocalAttachmentPoint()
    {
    }

    public void SetAttachmentIndex(int localAttachmentIndex)
    {
    }

    [uLink.RPC]
    public void UpdatePositionAbsolute(Vector3 position, Quaternion rotation)
    {
        // Overwrites the whole target, including the rotation, with the values the client sent.
        _removalPoint.Position = position;
        _removalPoint.Rotation = rotation;
        MoveToAttachmentPoint(position, rotation, false);
    }

    public void InvalidateServer()
    {
        
    }
}
