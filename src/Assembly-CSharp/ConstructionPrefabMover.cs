/*
 * Moves a construction ghost onto attachment points and keeps the server's copy in step. On the
 * owning client, UpdateGhostData raycasts for a nearby attachment point and picks its rotation
 * from AttachmentIndex. It positions the ghost through MoveToAttachmentPoint and sends
 * UpdatePositionServer only when the cell, rotation key, rotation count, focused type or index has
 * changed. The server rebuilds the pose from the cell and key. AttachmentIndex encodes both the
 * local attachment point, found by dividing by the rotation count, and the rotation choice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using uLink;

public class ConstructionPrefabMover : HurtMonoBehavior, IConstructionPrefabMover
{
  public ConstructionPrefabAnchorpointVisualiser AnchorpointVisualiser;
    protected ConstructionPrefab ConstructionPrefab;

		// latest visible timeoyt for this object
		protected float VisibleTimeout;
    protected long LastCell;
    protected sbyte LastRotationKey;
    /// <summary>
    /// Awake sets mass 1, damping 50 and stiffness 1000; Update applies the spring only while
    /// UseSpring is set.
    /// </summary>
    protected SpringVector3 PositionSpring;
    public bool UseSpring;
    protected Vector3 LastPlacementPosition;
    private float _focusedAttachmentPointTime;
	protected AttachmentPoint TargetAttachmentPoint;
	protected List<sbyte> TargetAttachmentPointRotationKeys;
	public int TargetAttachmentRotationCount;

	/// <summary>
	/// LastAttachmentIndex holds the index last sent to the server, so a change in AttachmentIndex
	/// triggers a new RPC.
	/// </summary>
	protected int LastAttachmentIndex;
	protected int AttachmentIndex;

	public void Awake()
	{
		TargetAttachmentPointRotationKeys = new List<sbyte>();
		PositionSpring = new SpringVector3(Vector3.zero) { Mass = 1f, Damping = 50f, Stiffness = 1000f };
		
		ConstructionPrefab = GetComponent<ConstructionPrefab>();
	}

	protected void OnNetInstantiate()
	{
		NetworkStart();
	}

	protected virtual void NetworkStart()
	{
		PositionSpring.CurrentValue = Vector3.zero;
		PositionSpring.TargetValue = Vector3.zero;
		TargetAttachmentPoint = default(AttachmentPoint);
	}

	public void Update()
	{
		if (UseSpring)
		{
      // A gap of more than 10 units (100 squared) snaps straight to the target and clears the
      // velocity, so the ghost does not slide across the world.
      if ((PositionSpring.CurrentValue - PositionSpring.TargetValue).sqrMagnitude > 100f)
      {
        PositionSpring.CurrentValue = PositionSpring.TargetValue;
        PositionSpring.Velocity = Vector3.zero;
      }

			PositionSpring.Update(Time.deltaTime);
			transform.position = PositionSpring.CurrentValue;
		}
	}

	/// <summary>
	/// Makes the focused type's chosen local point land on the target: that point's rotation is
	/// composed with the target rotation, and the prefab origin is the target minus the rotated
	/// local offset. For example, target (5,0,0) with identity rotations and local point (1,0,0)
	/// puts the prefab at (4,0,0).
	/// </summary>
	public void MoveToAttachmentPoint(Vector3 position, Quaternion rotation, bool useSpring)
	{
		UseSpring = useSpring;
		
    List<AttachmentPoint> list = this.ConstructionPrefab.GetCurrentLocalPoints();
    AttachmentPoint point = list[this.GetCurrentLocalAttachmentIndex()];
    Quaternion quaternion = rotation * point.Rotation;

    Vector3 a = position - quaternion * point.Position;
    transform.rotation = quaternion;

    if (useSpring)
    {
      PositionSpring.TargetValue = a;
    }
    else
    {
      transform.position = a;
    }
  }

  
	/// <summary>
	/// Quantises the current target into a cell and rotation key and applies them locally as if the
	/// server RPC had arrived.
	/// </summary>
	public virtual void InvalidateServer()
	{
		long cell = ConstructionUtilities.GetCell(TargetAttachmentPoint.Position);
		sbyte rotationKey = ConstructionUtilities.GetRotationKey(TargetAttachmentPoint.Rotation);
		ushort currentFocusedType = ConstructionPrefab.CurrentFocusedType;
		int rotationCount = TargetAttachmentRotationCount;

		UpdatePositionServer(cell, rotationKey, currentFocusedType, rotationCount);
	}

	[uLink.RPC]
	public void UpdatePositionServer(long cell, sbyte rotationKey, ushort type, int rotationCount)
	{
		TargetAttachmentRotationCount = rotationCount;
		LastCell = cell;
		LastRotationKey = rotationKey;
		
    // The pose is rebuilt from the cell and key, so the server holds the quantised form of what
    // the client sent.
    Vector3 position = ConstructionUtilities.GetVectorFromCell(cell);
    Quaternion rotation = ConstructionUtilities.GetQuaternionFromKey(rotationKey);

		TargetAttachmentPoint.Position = position;
		TargetAttachmentPoint.Rotation = rotation;

		// Focus is set before moving because MoveToAttachmentPoint reads the focused type's local
		// points.
		ConstructionPrefab.SetCurrentFocusedType(type);
		MoveToAttachmentPoint(position, rotation, false);
	}

	public virtual void UpdateGhostData(Vector3 eyePosition, Vector3 direction)
	{
		// The previous count is kept so the change test before the RPC can spot a new rotation
		// count.
		int rotationAttachmentCount = TargetAttachmentRotationCount;
		TargetAttachmentRotationCount = 0;

		TargetAttachmentPointRotationKeys.Clear();

    ushort type = ConstructionPrefab.CurrentFocusedType;

		PlacementProperties currentPlacementProperties = this.ConstructionPrefab.GetCurrentPlacementProperties();

		AttachmentPoint point;
    RotationKeyAttachmentMapping mapping;
    ushort attachmentType;

		if (Singleton<AttachmentProximityManager>.Instance.RaycastAttachmentPoints(eyePosition, direction, out point, out mapping, out attachmentType))
		{
			TargetAttachmentPoint = point;
			TargetAttachmentPointRotationKeys.Clear();
			// The hit point's available rotation keys become the list that AttachmentIndex cycles
			// through.
			mapping.CopyToList(TargetAttachmentPointRotationKeys);
			TargetAttachmentRotationCount = TargetAttachmentPointRotationKeys.Count;

      // With 4 keys and AttachmentIndex 2 this gives (2+1)%4 = 3, so the fourth key is used.
      int j = GetCurrentRotationIndex();

      TargetAttachmentPoint.Rotation = ConstructionUtilities.GetQuaternionFromKey(TargetAttachmentPointRotationKeys[j]);
			// This timestamp keeps the last target alive for up to one second after the ray leaves
			// the point.
			_focusedAttachmentPointTime = Time.time;

      this.ConstructionPrefab.SetCurrentFocusedType(attachmentType);
		}
		else
		{
      if(currentPlacementProperties.IsSeedItem)
      {
        // Seed items use only the view yaw, quantised and faced the opposite way, held at a
        // quantised position HoldDistance ahead of the eye.
        Quaternion lookat = Quaternion.LookRotation(direction);
        Quaternion lookflat = Quaternion.AngleAxis(lookat.eulerAngles.y, Vector3.up);
        Quaternion lookflatquantized = Quaternion.LookRotation(ConstructionUtilities.QuantizeRotation(lookflat) * Vector3.back);
        Vector3 position = ConstructionUtilities.QuantizeSeedPosition(eyePosition + direction * currentPlacementProperties.HoldDistance);

        // ugh. special handling for seed item attachment point
        if(ConstructionPrefab.GetOverridenAttachmentPoints(AttachmentPointTypeManager.Get("SeedItemHandle")) != null)
        {
          ConstructionPrefab.SetCurrentFocusedType(AttachmentPointTypeManager.Get("SeedItemHandle"));
        }
        
        TargetAttachmentPoint.Position = position;
        TargetAttachmentPoint.Rotation = lookflatquantized;
      }
      else if(Time.time - this._focusedAttachmentPointTime > 1f)
			{
				TargetAttachmentPoint.Rotation = Quaternion.identity;
				TargetAttachmentPoint.Position = Vector3.zero;
			}
		}

		// Within about 0.45 units of LastPlacementPosition while VisibleTimeout is still ahead,
		// the target is zeroed.
		if((TargetAttachmentPoint.Position - LastPlacementPosition).sqrMagnitude < 0.2f && VisibleTimeout > Time.time)
		{
			TargetAttachmentPoint.Rotation = Quaternion.identity;
			TargetAttachmentPoint.Position = Vector3.zero;
		}

		Vector3 position2 = TargetAttachmentPoint.Position;
		Quaternion rotation = TargetAttachmentPoint.Rotation;

		MoveToAttachmentPoint(position2, rotation, currentPlacementProperties.UseSpring);

    long cell = ConstructionUtilities.GetCell(position2);
    sbyte rotationKey = ConstructionUtilities.GetRotationKey(rotation);

    int attachmentIndex = this.GetAttachmentIndex();
    // An RPC goes out only when something changed, so a still ghost sends nothing.
    if (cell != LastCell || rotationKey != LastRotationKey || TargetAttachmentRotationCount != rotationAttachmentCount || type != this.ConstructionPrefab.CurrentFocusedType || LastAttachmentIndex != attachmentIndex)
    {
      this.LastAttachmentIndex = this.GetAttachmentIndex();
      LastCell = cell;
      LastRotationKey = rotationKey;

      this.RPC("UpdatePositionServer", uLink.RPCMode.Server, cell, rotationKey, ConstructionPrefab.CurrentFocusedType, TargetAttachmentRotationCount);
    }

		// The arrows show the target point's rotation keys, with the current quantised rotation
		// highlighted.
		Singleton<ConstructionPrefabAnchorpointVisualiser>.Instance.SetData(position2, rotationKey, TargetAttachmentPointRotationKeys);

    int aeyePositionCell = ConstructionUtilities.GetOwnershipCell(eyePosition);

    if (currentPlacementProperties.VisualizeOwnershipCell)
    {
      Singleton<ConstructionManager>.Instance.VisualizeOwnershipCell(aeyePositionCell, eyePosition.y);
    }
	}

	public AttachmentPoint GetTargetAttachmentPoint()
	{
		return TargetAttachmentPoint;
	}

	public void Reset()
	{
		// Clears the last-sent state and moves the ghost to the origin, which validation reads as
		// unplaced.
		LastCell = 0;
		LastPlacementPosition = Vector3.zero;
		LastRotationKey = -1;

		transform.position = Vector3.zero;
		TargetAttachmentPoint = default(AttachmentPoint);
	}

	public int GetCurrentLocalAttachmentIndex()
	{
		if (this.ConstructionPrefab == null)
    {
			return 0;
    }

    List<AttachmentPoint> currentLocalPoints = this.ConstructionPrefab.GetCurrentLocalPoints();
		if (currentLocalPoints == null || currentLocalPoints.Count == 0)
		{
			return 0;
		}

    int totalRotations = currentLocalPoints.Count;
		// Integer division picks the local point. With 4 rotations, indices 0–3 give point 0 and
		// 4–7 give point 1; results past the list clamp to the last point, and a count of 0 counts
		// as 1.
		int num = this.AttachmentIndex / Math.Max(1, this.TargetAttachmentRotationCount);
		
    if (num >= totalRotations)
    {
      return totalRotations - 1;
    }
		return num;
	}

	public int GetAttachmentIndex()
	{
		return this.AttachmentIndex;
	}

	protected int GetCurrentRotationIndex()
	{
		// Wraps the index plus one into the rotation count; for example, index 3 with 4 rotations
		// gives 0.
		return (this.AttachmentIndex + 1) % Math.Max(1, this.TargetAttachmentRotationCount);
	}

	public virtual void SetAttachmentIndex(int index)
	{
		this.AttachmentIndex = index;
	}

  public void IncrementLocalAttachmentPoint()
  {
    int value = this.AttachmentIndex + 1;
    // Wraps to 0 once the index reaches points × rotations; for example, 2 points with 4 rotations
    // cycle through 0–7.
    if (value >= this.ConstructionPrefab.GetCurrentLocalPoints().Count * Math.Max(1, this.TargetAttachmentRotationCount))
    {
      value = 0;
    }

    this.SetAttachmentIndex(value);
  }
}
