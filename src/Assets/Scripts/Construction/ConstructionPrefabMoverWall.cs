/*
 * Moves the placement ghost onto wall-like surfaces. At most once per UpdateDelay it raycasts up
 * to 4 units with CastLayerMask and keeps the nearest non-trigger hit. It rejects faces that point
 * too far upward and objects tagged "MovingObject", and faces the ghost into the hit surface. The
 * pose moves the local ghost and is sent to the server through UpdatePositionAbsolute.
 */
using UnityEngine;

public class ConstructionPrefabMoverWall : ConstructionPrefabMover
{
    /// <summary>
    /// Defaults to 0, so the first call raycasts. This class does not reset it on network start.
    /// </summary>
    private float NextUpdateTime;

    public LayerMask CastLayerMask;
    public float UpdateDelay = 0.1f;

    public Vector3 GroundRaycastPosition = Vector3.up * 0.5f;
    /// <summary>
    /// Hits whose normal y exceeds this are rejected. With 0.75, that means faces within about 41
    /// degrees of straight up, such as floors and gentle slopes.
    /// </summary>
    public float MaxYVector = 0.75f;

    public override void UpdateGhostData(Vector3 eyePosition, Vector3 direction)
    {
        var prefabProperties = ConstructionPrefab.GetCurrentPlacementProperties();

        if (NextUpdateTime < Time.time)
        {
            var mask = (int)CastLayerMask;
            var hits = Physics.RaycastAll(eyePosition, direction, 4f, mask);

            RaycastHit? hitObject = null;
            var distance = double.MaxValue;

            //Iterate through all hit colliders, get closest distance
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider.isTrigger)
                    continue;

                if (hits[i].distance < distance)
                {
                    hitObject = hits[i];
                    distance = hits[i].distance;
                }
            }

            // Any rejected or missing hit gives a target with identity rotation.
            if (hitObject == null || (hitObject.Value.normal.y > MaxYVector || hitObject.Value.transform.gameObject.tag == "MovingObject"))
                TargetAttachmentPoint = new AttachmentPoint {Rotation = Quaternion.identity};
            else
            {
                TargetAttachmentPoint.Position = hitObject.Value.point;
                // Forward is the negated normal, so the ghost looks into the wall.
                TargetAttachmentPoint.Rotation = Quaternion.LookRotation(-hitObject.Value.normal, Vector3.up);
            }

            //if we're too close to the position it was before, make sure it's hidden
            if ((TargetAttachmentPoint.Position - LastPlacementPosition).sqrMagnitude < 0.2f && (VisibleTimeout > Time.time))
            {
                // Within about 0.45 units of the last placement, while VisibleTimeout lies in the
                // future, the pose is zeroed.
                TargetAttachmentPoint.Rotation = Quaternion.identity;
                TargetAttachmentPoint.Position = Vector3.zero;
            }

            var targetAttachmentPosition = TargetAttachmentPoint.Position;
            var targetAttachmentRotation = TargetAttachmentPoint.Rotation;
            MoveToAttachmentPoint(targetAttachmentPosition, targetAttachmentRotation, prefabProperties.UseSpring);
            RPC("UpdatePositionAbsolute", uLink.RPCMode.Server, TargetAttachmentPoint.Position, TargetAttachmentPoint.Rotation);

            // Schedules the next raycast.
            NextUpdateTime = Time.time + UpdateDelay;
        }

        int currentCell = ConstructionUtilities.GetOwnershipCell(eyePosition);
        // visualise ownership cell
        if (prefabProperties.VisualizeOwnershipCell)
            ConstructionManager.Instance.VisualizeOwnershipCell(currentCell, eyePosition.y);
    }

    /// <summary>
    /// Server side: stores the client's pose and moves to it without a spring.
    /// </summary>
    [uLink.RPC]
    public void UpdatePositionAbsolute(Vector3 position, Quaternion rotation)
    {
        TargetAttachmentPoint.Position = position;
        TargetAttachmentPoint.Rotation = rotation;

        MoveToAttachmentPoint(position, rotation, false);
    }
}
