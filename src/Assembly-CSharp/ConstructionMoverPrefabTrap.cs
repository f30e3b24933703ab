/*
 * Puts a construction ghost on the nearest non-trigger surface within 4 units along the view ray.
 * It runs at most once per UpdateDelay seconds and sends the raw world pose to the server, which
 * applies it through UpdatePositionAbsolute. A miss, or a surface whose normal has a y component
 * below MinYVector, leaves the target at the origin, and the prefab's validation rejects a zero
 * target position. The ownership-cell visualisation runs on every call, outside the throttle.
 */
using UnityEngine;
using uLink;

public class ConstructionMoverPrefabTrap : ConstructionPrefabMover
{
	private float NextUpdateTime;

	public LayerMask CastLayerMask;

  public float UpdateDelay = 0.1f;

  public Vector3 GroundRaycastPosition = Vector3.up * 0.5f;

	public float MinYVector = 0.75f;

	public override void UpdateGhostData(Vector3 eyePosition, Vector3 direction)
	{
		PlacementProperties currentPlacementProperties = ConstructionPrefab.GetCurrentPlacementProperties();
		// The raycast and RPC run only once NextUpdateTime has passed; with the default 0.1, a
		// call at time 5.0 blocks further updates until after 5.1.
		if (NextUpdateTime < Time.time)
		{
      int castMask = (int)CastLayerMask;
      RaycastHit[] hits = Physics.RaycastAll(eyePosition, direction, 4f, castMask);

      RaycastHit? closestHit = null;
      double dist = double.MaxValue;

      // RaycastAll returns hits in no guaranteed order, so the loop keeps the smallest-distance
      // hit that is not a trigger.
      for(int i = 0; i < hits.Length; i++)
      {
        if(hits[i].collider.isTrigger)
          continue;

        if(hits[i].distance < dist)
        {
          closestHit = hits[i];
          dist = hits[i].distance;
        }
      }

      // A floor normal (0,1,0) has y 1 and passes, while a wall normal with y 0 fails the default
      // 0.75; both a rejected hit and a miss reset the target to the origin with identity
      // rotation.
      if (!closestHit.HasValue || closestHit.Value.normal.y < MinYVector)
      {
				TargetAttachmentPoint = new AttachmentPoint() { Rotation = Quaternion.identity };
      }
      else
      {
				TargetAttachmentPoint.Position = closestHit.Value.point;
				TargetAttachmentPoint.Rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
      }
	
      // Within about 0.45 units (0.2 squared) of LastPlacementPosition while VisibleTimeout is
      // still ahead, the target is zeroed as well.
      if((TargetAttachmentPoint.Position - LastPlacementPosition).sqrMagnitude < 0.2f && VisibleTimeout > Time.time)
      {
				TargetAttachmentPoint.Rotation = Quaternion.identity;
				TargetAttachmentPoint.Position = Vector3.zero;
      }

			Vector3 position = TargetAttachmentPoint.Position;
	    Quaternion rotation = TargetAttachmentPoint.Rotation;

      MoveToAttachmentPoint(position, rotation, currentPlacementProperties.UseSpring);

      // Sends the unquantised world point and rotation, not the cell and rotation key used by the
      // base mover.
      RPC("UpdatePositionAbsolute", uLink.RPCMode.Server, TargetAttachmentPoint.Position, TargetAttachmentPoint.Rotation);

			NextUpdateTime = Time.time + UpdateDelay;
		}

    int aeyePositionCell = ConstructionUtilities.GetOwnershipCell(eyePosition);

    if (currentPlacementProperties.VisualizeOwnershipCell)
    {
      Singleton<ConstructionManager>.Instance.VisualizeOwnershipCell(aeyePositionCell, eyePosition.y);
    }
	}

  [uLink.RPC]
  public void UpdatePositionAbsolute(Vector3 position, Quaternion rotation)
  {
		TargetAttachmentPoint.Position = position;
		TargetAttachmentPoint.Rotation = rotation;

    MoveToAttachmentPoint(position, rotation, false);
  }
}
