/*
 * Places a ghost on the nearest non-trigger surface within 4 units, or within HoldDistance for
 * seed items, and only if the surface normal lies within MaxAngleVariance degrees of
 * ExpectedNormal; otherwise the target is zeroed. The point is quantised and the ghost faces
 * opposite the flattened, quantised view yaw. As in the base mover, the server gets the cell and
 * rotation key only when something changed. The anchor visualiser then shows the rotation keys of
 * the focused type's local points.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConstructionPrefabMoverGround : ConstructionPrefabMover
{
	public Vector3 ExpectedNormal;
  public float MaxAngleVariance;

  /// <summary>
  /// Cleared and refilled on each call, so no new list is allocated per frame.
  /// </summary>
  private List<sbyte> _currentLocalRotations = new List<sbyte>();

	public override void UpdateGhostData(Vector3 eyePosition, Vector3 direction)
	{
    this._currentLocalRotations.Clear();

		int rotationAttachmentCount = TargetAttachmentRotationCount;

		ushort type = ConstructionPrefab.CurrentFocusedType;
		PlacementProperties currentPlacementProperties = this.ConstructionPrefab.GetCurrentPlacementProperties();

    Quaternion lookat = Quaternion.LookRotation(direction);
    Quaternion lookflat = Quaternion.AngleAxis(lookat.eulerAngles.y, Vector3.up);
    // Pitch is discarded: only the yaw is quantised, then turned to face the opposite way.
    Quaternion lookflatquantized = Quaternion.LookRotation(ConstructionUtilities.QuantizeRotation(lookflat) * Vector3.back);
    LayerMask castMask = LayerMaskManager.ConstructionPrefabMask;

    float castRadius = 4f;

    if(currentPlacementProperties.IsSeedItem)
    {
      castRadius = currentPlacementProperties.HoldDistance;
    }

    RaycastHit[] hits = Physics.RaycastAll(eyePosition, direction, castRadius, castMask);
    RaycastHit? closestHit = null;
    double dist = double.MaxValue;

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

    if(!closestHit.HasValue)
    {
      TargetAttachmentPoint = default(AttachmentPoint);
      TargetAttachmentPoint.Rotation = Quaternion.identity;
    }
    else
    {
      // For example, with ExpectedNormal up and MaxAngleVariance 30, a 20° slope is accepted and a
      // 90° wall is rejected.
      if(Vector3.Angle(closestHit.Value.normal, ExpectedNormal) < MaxAngleVariance)
      {
        TargetAttachmentPoint.Position = ConstructionUtilities.QuantizePosition(closestHit.Value.point);
        TargetAttachmentPoint.Rotation = lookflatquantized;
      }
      else
      {
        TargetAttachmentPoint = default(AttachmentPoint);
        TargetAttachmentPoint.Rotation = Quaternion.identity;
      }
    }

    if((TargetAttachmentPoint.Position - LastPlacementPosition).sqrMagnitude < 0.2f && VisibleTimeout > Time.time)
    {
      TargetAttachmentPoint.Rotation = Quaternion.identity;
      TargetAttachmentPoint.Position = Vector3.zero;
    }

    Vector3 position = TargetAttachmentPoint.Position;
		Quaternion rotation = TargetAttachmentPoint.Rotation;

		MoveToAttachmentPoint(position, rotation, currentPlacementProperties.UseSpring);

		long cell = ConstructionUtilities.GetCell(position);
		sbyte rotationKey = ConstructionUtilities.GetRotationKey(rotation);

		int attachmentIndex = this.GetAttachmentIndex();
    // TargetAttachmentRotationCount is not changed in this method, so that comparison fires only
    // if something else altered it since the last call.
    if (cell != LastCell || rotationKey != LastRotationKey || TargetAttachmentRotationCount != rotationAttachmentCount || type != this.ConstructionPrefab.CurrentFocusedType || LastAttachmentIndex != attachmentIndex)
    {
			LastCell = cell;
			LastRotationKey = rotationKey;
      LastAttachmentIndex = attachmentIndex;

			this.RPC("UpdatePositionServer", uLink.RPCMode.Server, new object[] {
        cell, rotationKey, ConstructionPrefab.CurrentFocusedType, TargetAttachmentRotationCount
      });
    }

    // visualize the slot points that we will connect to

    List<AttachmentPoint> attachmentPoints = ConstructionPrefab.GetCurrentLocalPoints();
    
    for (int i = 0; i < attachmentPoints.Count; i++)
    {
      sbyte key = ConstructionUtilities.GetRotationKey(attachmentPoints[i].Rotation);
      this._currentLocalRotations.Add(key);
    }

    sbyte currentKey = ConstructionUtilities.GetRotationKey(this.transform.rotation);

    Singleton<ConstructionPrefabAnchorpointVisualiser>.Instance.SetData(position, currentKey, this._currentLocalRotations);

    int aeyePositionCell = ConstructionUtilities.GetOwnershipCell(eyePosition);

    if(currentPlacementProperties.VisualizeOwnershipCell)
    {
      Singleton<ConstructionManager>.Instance.VisualizeOwnershipCell(aeyePositionCell, eyePosition.y);
    }
	}
}
