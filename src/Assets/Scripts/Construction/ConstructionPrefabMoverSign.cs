/*
 * Moves the placement ghost for an attachment that switches between a "Ground" and a "Wall" mode.
 * At most once per UpdateDelay it raycasts up to 4 units along the view direction, keeps the
 * nearest non-trigger hit, and works out a pose and a mode from the hit's normal and layer. It
 * moves the local ghost to that pose and sends the pose and mode to the server through
 * UpdatePositionAbsolute, which applies them there. _isOnGround carries the mode between calls, so
 * the identifier is set again on every call even when no raycast runs. The ownership cell is shown
 * on every call.
 */
using UnityEngine;

public class ConstructionPrefabMoverSign : ConstructionPrefabMover
{
    public float UpdateDelay = 0.1f;

    private float _nextUpdateTime = 0f;
    /// <summary>
    /// Keeps its value between throttled raycasts and when nothing is hit. It starts false, so the
    /// first frames use the "Wall" mode.
    /// </summary>
    private bool _isOnGround = false;

    protected override void NetworkStart()
    {
        base.NetworkStart();

        _nextUpdateTime = 0f;
    }

    /// <summary>
    /// Copies the current identifier and keeps its prefab, size, material and priority keys,
    /// replacing only the mode string.
    /// </summary>
    private ConstructionAttachmentIdentifier GetIdentifierWithMode(string mode)
    {
        var cachedIdentifier = ConstructionPrefab.CurrentIdentifier;
        return new ConstructionAttachmentIdentifier(cachedIdentifier.PrefabKey, mode, cachedIdentifier.SizeKey, cachedIdentifier.MaterialKey, cachedIdentifier.Priority);
    }

    public override void UpdateGhostData(Vector3 eyePosition, Vector3 direction)
    {
        // The last known mode is applied before the placement properties are read on the next
        // line, so they are read after the identifier has been set.
        if (_isOnGround)
        {
            ConstructionPrefab.SetAttachmentIdentifier(GetIdentifierWithMode("Ground"));
        }
        else
        {
            ConstructionPrefab.SetAttachmentIdentifier(GetIdentifierWithMode("Wall"));
        }

        var prefabProperties = ConstructionPrefab.GetCurrentPlacementProperties();

        // Limits the raycast and RPC to one per UpdateDelay; with 0.1 that is at most about ten
        // per second. _nextUpdateTime starts at 0, so the first call always runs.
        if (_nextUpdateTime < Time.time)
        {
            var mask = LayerMaskManager.TerrainConstructionsMachines;
            // RaycastAll returns hits in no guaranteed order, which is why the loop below searches
            // for the nearest one.
            var hits = Physics.RaycastAll(eyePosition, direction, 4f, mask);

            RaycastHit? hitObject = null;
            var distance = double.MaxValue;

            //Iterate through all hit colliders, get closest distance
            for (int i = 0; i < hits.Length; i++)
            {
                // Trigger colliders are skipped, so trigger volumes never block placement.
                if (hits[i].collider.isTrigger)
                    continue;

                if (hits[i].distance < distance)
                {
                    hitObject = hits[i];
                    distance = hits[i].distance;
                }
            }

            // When nothing is hit, or the hit object is tagged "MovingObject", the target is reset
            // to an identity rotation and _isOnGround keeps its previous value.
            if (hitObject == null || hitObject.Value.transform.gameObject.CompareTag("MovingObject"))
                TargetAttachmentPoint = new AttachmentPoint { Rotation = Quaternion.identity };
            else
            {
                TargetAttachmentPoint.Position = hitObject.Value.point;

                var normal = hitObject.Value.normal;
                // A normal with y above 0.8 faces mostly upward, within about 37 degrees of
                // straight up.
                if (normal.y > 0.8f)
                {
                    //Fix for rotation misbehaving
                    var signRotation = (eyePosition - TargetAttachmentPoint.Position).Flatten().normalized;

                    // On an upward face that is not on the Stone layer, the ghost uses ground mode
                    // and faces the viewer. On Stone it stays in wall mode and is tipped 90
                    // degrees about the negative X axis.
                    if (hitObject.Value.transform.gameObject.layer != (int)Layers.Stone)
                    {

                        _isOnGround = true;
                        TargetAttachmentPoint.Rotation = Quaternion.LookRotation(signRotation, Vector3.up);
                    }
                    else
                    {
                        _isOnGround = false;
                        TargetAttachmentPoint.Rotation = Quaternion.LookRotation(signRotation, Vector3.up) * Quaternion.AngleAxis(90f, new Vector3(-1f, 0f, 0f));
                    }
                }
                else
                {
                    _isOnGround = false;
                    // On steeper faces, forward is set to the surface normal, so the attachment
                    // faces out of the surface.
                    TargetAttachmentPoint.Rotation = Quaternion.LookRotation(hitObject.Value.normal, Vector3.up);
                }
            }

            //if we're too close to the position it was before, make sure it's hidden
            if ((TargetAttachmentPoint.Position - LastPlacementPosition).sqrMagnitude < 0.2f && (VisibleTimeout > Time.time))
            {
                // sqrMagnitude below 0.2 means a distance under about 0.45 units from the last
                // placement.
                TargetAttachmentPoint.Rotation = Quaternion.identity;
                TargetAttachmentPoint.Position = Vector3.zero;
            }

            var targetAttachmentPosition = TargetAttachmentPoint.Position;
            var targetAttachmentRotation = TargetAttachmentPoint.Rotation;
            MoveToAttachmentPoint(targetAttachmentPosition, targetAttachmentRotation, prefabProperties.UseSpring);
            // The mode is sent along with the pose because the server cannot derive _isOnGround
            // itself.
            RPC("UpdatePositionAbsolute", uLink.RPCMode.Server, TargetAttachmentPoint.Position, TargetAttachmentPoint.Rotation, _isOnGround);

            _nextUpdateTime = Time.time + UpdateDelay;
        }

        // Runs on every call, outside the throttle.
        int currentCell = ConstructionUtilities.GetOwnershipCell(eyePosition);
        //visualise ownership cell
        if (prefabProperties.VisualizeOwnershipCell)
            ConstructionManager.Instance.VisualizeOwnershipCell(currentCell, eyePosition.y);

        // Sets the identifier again after a possible raycast, so it matches the _isOnGround value
        // computed in this same call.
        if (_isOnGround)
        {
            ConstructionPrefab.SetAttachmentIdentifier(GetIdentifierWithMode("Ground"));
        }
        else
        {
            ConstructionPrefab.SetAttachmentIdentifier(GetIdentifierWithMode("Wall"));
        }
    }

    /// <summary>
    /// Deploy calls this before validating. Because it does nothing here, the server validates
    /// against the pose it last received through UpdatePositionAbsolute.
    /// </summary>
    public override void InvalidateServer()
    {
    }

    /// <summary>
    /// Runs on the server. It stores the pose, moves there without a spring, and applies the mode
    /// the client reported.
    /// </summary>
    [uLink.RPC]
    public void UpdatePositionAbsolute(Vector3 position, Quaternion rotation, bool isOnGround)
    {
        TargetAttachmentPoint.Position = position;
        TargetAttachmentPoint.Rotation = rotation;

        MoveToAttachmentPoint(position, rotation, false);

        ConstructionPrefab.SetAttachmentIdentifier(isOnGround ? GetIdentifierWithMode("Ground") : GetIdentifierWithMode("Wall"));
    }
}
