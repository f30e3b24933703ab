/*
 * Moves the placement ghost onto surfaces. At most once per UpdateDelay it raycasts up to 4 units
 * along the view direction, using the layer mask from the focused attachment's
 * SurfacePrefabConfiguration or, failing that, from DefaultConfiguration. It orients the nearest
 * non-trigger hit from the surface normal, moves the local ghost, and sends the pose to the server
 * through UpdatePositionAbsolute. Unlike the sign mover, it has no mode switching and does not
 * reject "MovingObject" hits.
 */
using UnityEngine;

public class ConstructionPrefabMoverSurface : ConstructionPrefabMover
{
    public SurfacePrefabConfiguration DefaultConfiguration;
    public float UpdateDelay = 0.1f;
    public Vector3 GroundUp = new Vector3(-1, 0, 0);

    private float _nextUpdateTime = 0f;


    protected override void NetworkStart()
    {
        base.NetworkStart();

        _nextUpdateTime = 0f;
    }

    public override void UpdateGhostData(Vector3 eyePosition, Vector3 direction)
    {
        var prefabProperties = ConstructionPrefab.GetCurrentPlacementProperties();

        // The throttle runs the raycast and RPC at most once per UpdateDelay. It starts at 0, so
        // the first call raycasts.
        if (_nextUpdateTime < Time.time)
        {
            //default to default layermask
            int mask = DefaultConfiguration.Mask.value;

            //check if there was an override config specified and use that instead
            var surfaceConfig = ConstructionPrefab.CurrentAttachments[ConstructionPrefab.CurrentFocusedType].GetConstructionAttachmentProperties().Configuration as SurfacePrefabConfiguration;
            // The as-cast gives null when the focused attachment's configuration is of another
            // type, in which case the default mask is kept.
            if (surfaceConfig != null)
            {
                mask = surfaceConfig.Mask.value;
            }

            var hits = Physics.RaycastAll(eyePosition, direction, 4f, mask);

            RaycastHit? hitObject = null;
            var distance = double.MaxValue;

            //Iterate through all hit colliders, get closest distance
            for (int i = 0; i < hits.Length; i++)
            {
                // Trigger colliders never count as the nearest hit.
                if (hits[i].collider.isTrigger)
                    continue;

                if (hits[i].distance < distance)
                {
                    hitObject = hits[i];
                    distance = hits[i].distance;
                }
            }

            // Without a hit, the target falls back to an identity rotation.
            if (hitObject == null)
                TargetAttachmentPoint = new AttachmentPoint { Rotation = Quaternion.identity };
            else
            {
                TargetAttachmentPoint.Position = hitObject.Value.point;

                var normal = hitObject.Value.normal;
                if (normal.y > 0.8f)
                {
                    //Fix for rotation misbehaving
                    var signRotation = (eyePosition - TargetAttachmentPoint.Position).Flatten().normalized;

                    // On upward faces (normal.y above 0.8), the object's forward follows the
                    // normal and its up axis points toward the viewer along the flattened
                    // direction to the eye.
                    TargetAttachmentPoint.Rotation = Quaternion.LookRotation(hitObject.Value.normal, signRotation);
                }
                else
                {
                    // On steeper faces, forward follows the normal and up stays world up.
                    TargetAttachmentPoint.Rotation = Quaternion.LookRotation(hitObject.Value.normal, Vector3.up);

                }
            }

            //if we're too close to the position it was before, make sure it's hidden
            if ((TargetAttachmentPoint.Position - LastPlacementPosition).sqrMagnitude < 0.2f && (VisibleTimeout > Time.time))
            {
                // Within about 0.45 units (squared 0.2) of the last placement, while
                // VisibleTimeout has not yet passed, the pose is zeroed.
                TargetAttachmentPoint.Rotation = Quaternion.identity;
                TargetAttachmentPoint.Position = Vector3.zero;
            }

            var targetAttachmentPosition = TargetAttachmentPoint.Position;
            var targetAttachmentRotation = TargetAttachmentPoint.Rotation;
            MoveToAttachmentPoint(targetAttachmentPosition, targetAttachmentRotation, prefabProperties.UseSpring);
            // The server receives only the pose; there is no mode to send here.
            RPC("UpdatePositionAbsolute", uLink.RPCMode.Server, TargetAttachmentPoint.Position, TargetAttachmentPoint.Rotation);

            _nextUpdateTime = Time.time + UpdateDelay;
        }

        // The ownership cell is shown on every call, not only when throttled.
        int currentCell = ConstructionUtilities.GetOwnershipCell(eyePosition);
        //visualise ownership cell
        if (prefabProperties.VisualizeOwnershipCell)
            ConstructionManager.Instance.VisualizeOwnershipCell(currentCell, eyePosition.y);
    }

    /// <summary>
    /// Doing nothing here leaves the server validating against the pose last received through the
    /// RPC.
    /// </summary>
    public override void InvalidateServer()
    {
    }
    
    /// <summary>
    /// Runs on the server. It stores the pose and snaps to it without a spring.
    /// </summary>
    [uLink.RPC]
    public void UpdatePositionAbsolute(Vector3 position, Quaternion rotation)
    {
        TargetAttachmentPoint.Position = position;
        TargetAttachmentPoint.Rotation = rotation;

        MoveToAttachmentPoint(position, rotation, false);
    }
}
