/*
 * Keeps the set of attachments placed on one structure and applies changes through a queued
 * command buffer. Rows wait in BufferRows, and FlushQueue runs them in order once
 * ProcessCommandBuffer has marked the manager synced. Each row goes to AttachInternal,
 * RemoveAttachmentInternal or UpdateAttachmentInternal. Each attachment is keyed in RemovalPoints
 * by its removal cell and listed in DeploymentData. Its attachment points are registered with
 * ConstructionManager, and it is handed to every IStructureComponent on the same object. Batch
 * mode and cost queries are also forwarded to those components.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class StructureManager : SlowUpdaterRefTracked<StructureManager>, IStructureManager
{
	/// <summary>
	/// A rotation-agnostic attachment point is registered once under each of these four keys.
	/// </summary>
	private static readonly sbyte[] HorizontalRotationKeys = { 0, 4, 8, 12 };

	public List<AttachmentData> DeploymentData;

	public Dictionary<EStructureCostType, uint> StructureCosts;

	/// <summary>
	/// Pending commands, taken from the front by FlushQueue.
	/// </summary>
	public LinkedList<StructureCommandBufferRow> BufferRows;

	/// <summary>
	/// Maps a removal cell to the single attachment that occupies it; AttachInternal refuses a
	/// second one.
	/// </summary>
	protected Dictionary<long, AttachmentData> RemovalPoints;

	protected bool _isBatchMode;

	/// <summary>
	/// Stays false after NetworkStart until ProcessCommandBuffer runs; until then FlushQueue does
	/// nothing and rows only pile up.
	/// </summary>
	private bool _isSynced;

	private IStructureComponent[] _structureComponents;

	protected StructureManager()
	{
		DeploymentData = new List<AttachmentData>();
		StructureCosts = new Dictionary<EStructureCostType, uint>();
		BufferRows = new LinkedList<StructureCommandBufferRow>();
		RemovalPoints = new Dictionary<long, AttachmentData>();
	}

	/// <summary>
	/// Returns null unless the hit is a mesh collider on layer 22 whose parent carries an
	/// IStructureCollider; the hit's triangle index then selects the attachment.
	/// </summary>
	public static AttachmentData GetAttachment(HitInfo hit)
	{
		MeshCollider meshCollider = hit.Collider as MeshCollider;
		if (meshCollider == null || meshCollider.gameObject.layer != 22 || meshCollider.transform.parent == null)
		{
			return null;
		}
		IStructureCollider structureCollider = meshCollider.transform.parent.gameObject.GetComponentByInterface<IStructureCollider>();
		if (structureCollider == null)
		{
			return null;
		}
		return structureCollider.GetAttachmentDataFromTri(meshCollider, hit.TriangleIndex);
	}

	/// <summary>
	/// Returns long.MaxValue when the attachment has no removal point, and callers treat that as
	/// failure. Otherwise the local removal point is rotated and offset into world space, quantized
	/// and turned into a cell key.
	/// </summary>
	public static long GetRemovalPoint(Vector3 position, Quaternion rotation, IConstructionAttachment attachment)
	{
		AttachmentPoint? removalPoint = attachment.GetRemovalPoint();
		if (!removalPoint.HasValue)
		{
			return long.MaxValue;
		}
		return ConstructionUtilities.GetCell(ConstructionUtilities.QuantizePosition(position + rotation * removalPoint.Value.Position));
	}

	public override void Awake()
	{
		base.Awake();
		// Collected once; every forwarding loop below walks this array.
		_structureComponents = gameObject.GetComponentsByInterface<IStructureComponent>();
	}

	protected override void NetworkStart()
	{
		base.NetworkStart();
		// Resets all state for a new network session; with _isSynced false, nothing runs until
		// ProcessCommandBuffer.
		DeploymentData.Clear();
		StructureCosts.Clear();
		BufferRows.Clear();
		RemovalPoints.Clear();
		_isBatchMode = false;
		_isSynced = false;
	}

	/// <summary>
	/// Called after a successful server attach; it does nothing here, so subclasses decide its
	/// effect.
	/// </summary>
	protected virtual void SetModified()
	{
	}

	public void ProcessCommandBuffer()
	{
		_isSynced = true;
		// Passes the queue length at this moment, so the whole queue as it stands drains in one
		// call.
		FlushQueue(BufferRows.Count);
	}

	/// <summary>
	/// Runs up to maxRows rows from the front. With 5 rows queued and maxRows 2, rows 1 and 2 run
	/// and rows 3 to 5 stay. Each row is removed before it runs, so a row that fails is dropped,
	/// not retried. Rows of any other command type are dropped silently.
	/// </summary>
	public void FlushQueue(int maxRows)
	{
		if (!_isSynced)
		{
			return;
		}
		for (int i = 0; i < maxRows && BufferRows.Count > 0; i++)
		{
			StructureCommandBufferRow row = BufferRows.First.Value;
			BufferRows.RemoveFirst();
			switch (row.CommandType)
			{
			case StructureCommandBufferRow.ECommandType.Attachment:
				AttachInternal(row);
				break;
			case StructureCommandBufferRow.ECommandType.Removal:
				RemoveAttachmentInternal(row.Cell);
				break;
			case StructureCommandBufferRow.ECommandType.Update:
				UpdateAttachmentInternal(row);
				break;
			}
		}
	}

	/// <summary>
	/// Repeated calls are ignored until EndBatchMode, so the components see one SetBatchMode(true)
	/// per batch. The RPC reaches other peers only when requested and only on the server.
	/// </summary>
	public void BeginBatchMode(bool sendToClients = false)
	{
		if (_isBatchMode)
		{
			return;
		}
		_isBatchMode = true;
		for (int i = 0; i < _structureComponents.Length; i++)
		{
			_structureComponents[i].SetBatchMode(true);
		}
		if (sendToClients && uLink.Network.isServer)
		{
			RPC("BeginBatchModeRPC", uLink.RPCMode.Others);
		}
	}

	/// <summary>
	/// Mirrors BeginBatchMode: a call outside batch mode does nothing.
	/// </summary>
	public void EndBatchMode(bool sendToClients = false)
	{
		if (!_isBatchMode)
		{
			return;
		}
		_isBatchMode = false;
		for (int i = 0; i < _structureComponents.Length; i++)
		{
			_structureComponents[i].SetBatchMode(false);
		}
		if (sendToClients && uLink.Network.isServer)
		{
			RPC("EndBatchModeRPC", uLink.RPCMode.Others);
		}
	}

	/// <summary>
	/// Builds a row from a world pose and applies it at once, bypassing the queue. Peers get the AP
	/// RPC only after the attach succeeds, and not while the GameSerializer is loading.
	/// </summary>
	public void AttachPassiveObjectServer(ConstructionAttachmentIdentifier identifier, Vector3 position, Quaternion rotation, ushort type, int localAttachmentIndex)
	{
		// A missing working instance, or one that is not a StaticConstructionAttachment, logs an
		// error and aborts.
		StaticConstructionAttachment prefab = Singleton<ConstructionAttachmentManager>.Instance.GetConstructionAttachmentWorkingInstance(identifier, type) as StaticConstructionAttachment;
		if (prefab == null)
		{
			Debug.LogError("No static construction attachment for " + identifier, this);
			return;
		}
		// LocalAttachmentIndex is narrowed to a byte, so the caller's index must lie within 0 to
		// 255.
		StructureCommandBufferRow row = new StructureCommandBufferRow
		{
			CommandType = StructureCommandBufferRow.ECommandType.Attachment,
			Cell = ConstructionUtilities.GetCell(position),
			RotationKey = ConstructionUtilities.GetRotationKey(ConstructionUtilities.QuantizeRotation(rotation)),
			LocalAttachmentIndex = (byte)localAttachmentIndex,
			Prefab = prefab,
			Type = type,
			Properties = new AttachmentProperties()
		};
		if (!AttachInternal(row))
		{
			return;
		}
		if (!Singleton<GameSerializer>.Instance.IsLoading)
		{
			RPC("AP", uLink.RPCMode.Others, identifier, row.Cell, row.RotationKey, row.LocalAttachmentIndex, type);
		}
		SetModified();
	}

	/// <summary>
	/// Fails with a logged error, returning false, when the row has no prefab, names a local point
	/// the prefab lacks, or its removal cell is missing or already taken.
	/// </summary>
	public bool AttachInternal(StructureCommandBufferRow row)
	{
		StaticConstructionAttachment prefab = row.Prefab;
		if (prefab == null)
		{
			Debug.LogError("Attachment row without prefab at cell " + row.Cell, this);
			return false;
		}
		List<AttachmentPoint> localPoints = prefab.GetLocalAttachmentPoints();
		if (row.LocalAttachmentIndex >= localPoints.Count)
		{
			Debug.LogError(string.Format("{0} has no local attachment point {1}", prefab.name, row.LocalAttachmentIndex), this);
			return false;
		}
		AttachmentPoint localPoint = localPoints[row.LocalAttachmentIndex];
		Vector3 attachmentPosition = ConstructionUtilities.GetVectorFromCell(row.Cell);
		Quaternion attachmentRotation = ConstructionUtilities.GetQuaternionFromKey(row.RotationKey);
		// Places the object so its chosen local point lands on the cell. Rotation is the cell
		// rotation times the point's local rotation, and position subtracts the rotated local
		// offset. For example, a local point at (0,1,0) with identity rotations and a cell at
		// (5,0,5) puts the object at (5,-1,5).
		Quaternion objectRotation = attachmentRotation * localPoint.Rotation;
		Vector3 objectPosition = attachmentPosition - objectRotation * localPoint.Position;
		long removalCell = GetRemovalPoint(objectPosition, objectRotation, prefab);
		// The removal cell identifies the attachment, so a clash is refused to keep RemovalPoints
		// one-to-one.
		if (removalCell == long.MaxValue || RemovalPoints.ContainsKey(removalCell))
		{
			Debug.LogError(string.Format("{0} at {1} has no free removal point", prefab.name, objectPosition), this);
			return false;
		}
		// A row without properties gets a fresh instance, which the row and the attachment data
		// then share.
		if (row.Properties == null)
		{
			row.Properties = new AttachmentProperties();
		}
		AttachmentData attachmentData = new AttachmentData
		{
			Prefab = prefab,
			AttachmentPosition = attachmentPosition,
			AttachmentRotation = attachmentRotation,
			ObjectPosition = objectPosition,
			ObjectRotation = objectRotation,
			MeshColliderAttachments = new List<OriginalColliderMeshData>(),
			MeshRendererAttachments = new List<OriginalRenderMeshData>(),
			Structure = this,
			LocalAttachmentIndex = row.LocalAttachmentIndex,
			CommandRow = row,
			Properties = row.Properties
		};
		// RemoveAttachmentInternal undoes these three records together, so each attach must set
		// all of them.
		DeploymentData.Add(attachmentData);
		RemovalPoints.Add(removalCell, attachmentData);
		SetAttachmentPointsRegistered(attachmentData, true);
		// The prefab's transform is moved to the computed pose before any component receives it.
		prefab.transform.position = objectPosition;
		prefab.transform.rotation = objectRotation;
		for (int i = 0; i < _structureComponents.Length; i++)
		{
			_structureComponents[i].AttachAttachment(attachmentData, prefab);
		}
		return true;
	}

	/// <summary>
	/// When this row is also the newest buffered row, it is removed, so it does not run again on
	/// the next flush.
	/// </summary>
	public void UpdateAttachmentInternal(StructureCommandBufferRow row)
	{
		if (BufferRows.Last != null && BufferRows.Last.Value == row)
		{
			BufferRows.RemoveLast();
		}
		// The cell is looked up as a removal cell; a miss only logs a warning.
		AttachmentData attachmentData = GetAttachmentDataFromCell(row.Cell);
		if (attachmentData == null)
		{
			Debug.LogWarning("No attachment to update at cell " + row.Cell, this);
			return;
		}
		// Properties are replaced by reference, and every component is told to refresh.
		attachmentData.Properties = row.Properties;
		SetAttachmentPropertiesDirty(attachmentData);
	}

	/// <summary>
	/// Undoes AttachInternal for the attachment at a removal cell and returns the refund for its
	/// placement cost. It returns null when the cost is not used or not positive, or when creative
	/// mode is on. A missing attachment logs an error and also returns null.
	/// </summary>
	public ItemInstance RemoveAttachmentInternal(long cell)
	{
		AttachmentData attachmentData;
		if (!RemovalPoints.TryGetValue(cell, out attachmentData))
		{
			Debug.LogError("No attachment at removal point " + ConstructionUtilities.GetVectorFromCell(cell), this);
			return null;
		}
		RemovalPoints.Remove(cell);
		DeploymentData.Remove(attachmentData);
		SetAttachmentPointsRegistered(attachmentData, false);
		for (int i = 0; i < _structureComponents.Length; i++)
		{
			_structureComponents[i].RemoveAttachment(attachmentData);
		}
		PlacementProperties placement = attachmentData.Prefab.ConstructionConfiguration.PlacementProperties;
		if (!placement.UseResourceCost || placement.ResourceCostCount <= 0 || ConstructionItem.CreativeMode)
		{
			return null;
		}
		return new ItemInstance(Singleton<GlobalItemManager>.Instance.GetItem((int)placement.ResourceCostItem), placement.ResourceCostCount);
	}

	/// <summary>
	/// Moves each attachment point into world space with the object pose, quantizes it and keys it
	/// by cell. A rotation-agnostic point uses all four horizontal keys; any other point uses the
	/// key of the direction it faces. Attach and removal run the same steps, so removal clears
	/// exactly what attach registered while the pose is unchanged.
	/// </summary>
	private void SetAttachmentPointsRegistered(AttachmentData attachmentData, bool register)
	{
		ConstructionManager constructionManager = Singleton<ConstructionManager>.Instance;
		List<AttachmentPoint> points = attachmentData.Prefab.GetAttachmentPoints();
		for (int i = 0; i < points.Count; i++)
		{
			AttachmentPoint point = points[i];
			Vector3 position = ConstructionUtilities.QuantizePosition(attachmentData.ObjectPosition + attachmentData.ObjectRotation * point.Position);
			long cell = ConstructionUtilities.GetCell(position);
			if (point.RotationAgnostic)
			{
				for (int j = 0; j < HorizontalRotationKeys.Length; j++)
				{
					SetAttachmentPointRegistered(constructionManager, cell, point, HorizontalRotationKeys[j], register);
				}
			}
			else
			{
				Vector3 direction = ConstructionUtilities.QuantizeRotation(attachmentData.ObjectRotation * point.Rotation) * Vector3.forward;
				SetAttachmentPointRegistered(constructionManager, cell, point, GetDirectionKey(direction), register);
			}
		}
	}

	private void SetAttachmentPointRegistered(ConstructionManager constructionManager, long cell, AttachmentPoint point, sbyte rotationKey, bool register)
	{
		if (register)
		{
			constructionManager.RegisterAttachmentPoint(cell, point.Type, this, rotationKey, point.Weight);
		}
		else
		{
			constructionManager.UnRegisterAttachmentPoint(cell, point.Type, rotationKey, point.Weight);
		}
	}

	/// <summary>
	/// A direction pointing mostly up gives 3 and mostly down gives 1; (0,0.8,0.6) gives 3. A
	/// horizontal direction takes its yaw from Atan2(x, z) through Mathfx.Clamp360. It is then
	/// rounded to whole ROTATION_INTERVAL steps, taken modulo ROTATION_AXIS_STEPS and scaled by it.
	/// </summary>
	private static sbyte GetDirectionKey(Vector3 direction)
	{
		if (direction.y > 0.5f)
		{
			return 3;
		}
		if (direction.y < -0.5f)
		{
			return 1;
		}
		int quarterTurns = Mathf.RoundToInt(Mathfx.Clamp360(Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg) / ConstructionUtilities.ROTATION_INTERVAL) % ConstructionUtilities.ROTATION_AXIS_STEPS;
		return (sbyte)(quarterTurns * ConstructionUtilities.ROTATION_AXIS_STEPS);
	}

	/// <summary>
	/// Returns null when no attachment owns the cell.
	/// </summary>
	public AttachmentData GetAttachmentDataFromCell(long cell)
	{
		AttachmentData attachmentData;
		RemovalPoints.TryGetValue(cell, out attachmentData);
		return attachmentData;
	}

	public void SetAttachmentPropertiesDirty(AttachmentData attachmentData)
	{
		if (attachmentData == null)
		{
			return;
		}
		for (int i = 0; i < _structureComponents.Length; i++)
		{
			_structureComponents[i].InvalidateStructureProperties(attachmentData);
		}
	}

	public int GetAttachmentCount()
	{
		return DeploymentData.Count;
	}

	/// <summary>
	/// Starts from the stored cost for the type, or 0 if none is stored; only the Structure type
	/// adds each component's render cost on top.
	/// </summary>
	public uint GetBuildLimitCost(EStructureCostType type)
	{
		uint cost;
		StructureCosts.TryGetValue(type, out cost);
		if (type == EStructureCostType.Structure)
		{
			for (int i = 0; i < _structureComponents.Length; i++)
			{
				cost += _structureComponents[i].GetRenderCost();
			}
		}
		return cost;
	}

	/// <summary>
	/// A type with no configured limit is never too complex; otherwise reaching the limit counts,
	/// so cost 500 with limit 500 is too complex.
	/// </summary>
	public bool IsTooComplex(EStructureCostType type)
	{
		uint limit;
		return ConstructionManager.StructureCostLimits.TryGetValue(type, out limit) && GetBuildLimitCost(type) >= limit;
	}

	/// <summary>
	/// Converts the anchor to a cell key and calls the virtual cell overload, so an override of
	/// that overload also applies here.
	/// </summary>
	public virtual ItemInstance RemoveAttachmentServer(Vector3 anchorPosition)
	{
		return RemoveAttachmentServer(ConstructionUtilities.GetCell(anchorPosition));
	}

	/// <summary>
	/// Removes immediately, without queuing and without any RPC in this base version.
	/// </summary>
	public virtual ItemInstance RemoveAttachmentServer(long cell)
	{
		return RemoveAttachmentInternal(cell);
	}
}
