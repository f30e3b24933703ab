/*
 * Server side of a structure: it tracks the dynamic structures that count toward build costs,
 * syncs attachment changes to other peers, streams the existing attachments to a joining client,
 * saves and loads attachments, and applies decay over time. UpdateAttachmentServer fills
 * _updatePropertiesThisFrame, and LateUpdate sends its contents once per frame.
 * RecalculateDynamicCost sets _buildCostsInvalidated, and LateUpdate sends one buffered cost table
 * in response. RemoveAttachmentServer sets _destroyThisFrame when nothing is left, and LateUpdate
 * checks that again before destroying the networked object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HurtworldSerialization;
using uLink;
using UnityEngine;

public class StructureManagerServer : StructureManager
{
	/// <summary>
	/// Pending property changes keyed by cell. A second change to the same cell in one frame
	/// overwrites the first, so only the latest is sent. Removing a cell also drops its pending
	/// entry.
	/// </summary>
	private Dictionary<long, AttachmentProperties> _updatePropertiesThisFrame;

	/// <summary>
	/// Dynamic structures counted in StructureCosts. RecalculateDynamicCost prunes destroyed or
	/// inactive entries lazily.
	/// </summary>
	private readonly List<DynamicStructure> _dynamicStructures;

	private StructureManagerCollider _colliderManager;

	/// <summary>
	/// Defers the cost broadcast to LateUpdate, so several registrations in one frame cause one
	/// RPC.
	/// </summary>
	private bool _buildCostsInvalidated;

	/// <summary>
	/// Time of the last change, as a UTC integer from DateTimeX.ToUtcInt. SlowUpdate holds off
	/// decay until StructureDecayModifyTime has passed since this value.
	/// </summary>
	private int _lastModified;

	private float _lastDecay;

	/// <summary>
	/// Set when no removal points and no dynamic structures remain. LateUpdate checks the counts
	/// again before destroying.
	/// </summary>
	private bool _destroyThisFrame;

	private StructureManagerServer()
	{
		_dynamicStructures = new List<DynamicStructure>();
	}

	public override void Awake()
	{
		base.Awake();
		// Used only by ForceColliderUpdate. Unity returns null here if no StructureManagerCollider
		// is on the same object.
		_colliderManager = base.GetComponent<StructureManagerCollider>();
		_updatePropertiesThisFrame = new Dictionary<long, AttachmentProperties>();
	}

	public void RegisterDynamicObject(DynamicStructure dynamicStructure)
	{
		_dynamicStructures.Add(dynamicStructure);
		// Only the new structure's cost type is recomputed. Totals for the other types are left as
		// they are.
		RecalculateDynamicCost(dynamicStructure.BuildLimitCostConfiguration.Type);
	}

	/// <summary>
	/// Rebuilds one cost type's total from zero by summing Cost over the live dynamic structures of
	/// that type. For example, active costs 3 and 5 of type T plus one destroyed entry give
	/// StructureCosts[T] = 8, and the destroyed entry is removed. Walking backward lets RemoveAt
	/// prune entries of any type without skipping the next one.
	/// </summary>
	private void RecalculateDynamicCost(EStructureCostType type)
	{
		StructureCosts[type] = 0u;
		for (int index = _dynamicStructures.Count - 1; index >= 0; index--)
		{
			// Unity's bool conversion treats a destroyed object as false, so destroyed entries
			// count as missing.
			if (!_dynamicStructures[index] || !_dynamicStructures[index].isActiveAndEnabled)
			{
				_dynamicStructures.RemoveAt(index);
				continue;
			}
			DynamicStructure dynamicStructure = _dynamicStructures[index];
			if (dynamicStructure.BuildLimitCostConfiguration.Type == type)
			{
				Dictionary<EStructureCostType, uint> structureCosts = StructureCosts;
				structureCosts[type] += dynamicStructure.BuildLimitCostConfiguration.Cost;
			}
		}
		_buildCostsInvalidated = true;
	}

	public void LateUpdate()
	{
		// Destruction is decided a frame after the removal and uses the current counts, so
		// anything added in between keeps the manager alive. Batch mode never destroys. The early
		// return skips sending costs and properties for an object being destroyed.
		if (_destroyThisFrame)
		{
			_destroyThisFrame = false;
			if (!_isBatchMode && DeploymentData.Count == 0 && _dynamicStructures.Count == 0)
			{
				Singleton<HNetworkManager>.Instance.NetDestroy(base.networkView);
				return;
			}
		}
		if (_buildCostsInvalidated)
		{
			_buildCostsInvalidated = false;
			InvalidateBuildCosts();
		}
		if (_updatePropertiesThisFrame.Count > 0)
		{
			SendAttachmentUpdatesToProxy();
		}
	}

	/// <summary>
	/// Packs every pending change into one frame-leased stream: an Int32 count, then for each entry
	/// an Int64 cell and the serialized properties. It sends the stream to other peers unbuffered.
	/// Clearing the map afterward means each change is sent once.
	/// </summary>
	private void SendAttachmentUpdatesToProxy()
	{
		BitStreamPooled frameLease = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();
		frameLease.Stream.WriteInt32(_updatePropertiesThisFrame.Count);
		using (Dictionary<long, AttachmentProperties>.Enumerator enumerator = _updatePropertiesThisFrame.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<long, AttachmentProperties> current = enumerator.Current;
				frameLease.Stream.WriteInt64(current.Key);
				current.Value.Serialize(frameLease.Stream);
			}
		}
		RPCS("UpdateAttachmentRPC", RPCMode.Others, true, frameLease);
		_updatePropertiesThisFrame.Clear();
	}

	/// <summary>
	/// Writes the whole StructureCosts table as a count followed by Int32 key and UInt32 value
	/// pairs. Earlier buffered copies of the RPC are removed first, so the OthersBuffered buffer
	/// holds only the latest table for late joiners.
	/// </summary>
	private void InvalidateBuildCosts()
	{
		RemoveRPCsByName("RPCUpdateDynamicCosts");
		BitStreamPooled stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetStream(true, 27);
		stream.Stream.WriteInt32(StructureCosts.Count);
		foreach (KeyValuePair<EStructureCostType, uint> structureCost in StructureCosts)
		{
			stream.Stream.WriteInt32((int)structureCost.Key);
			stream.Stream.WriteUInt32(structureCost.Value);
		}
		RPCS("RPCUpdateDynamicCosts", RPCMode.OthersBuffered, true, stream);
	}

	public void DeRegisterDynamicObject(DynamicStructure dynamicStructure)
	{
		// Costs are recomputed for the structure's type even if it was not in the list.
		_dynamicStructures.Remove(dynamicStructure);
		RecalculateDynamicCost(dynamicStructure.BuildLimitCostConfiguration.Type);
	}

	protected override void NetworkStart()
	{
		base.NetworkStart();
		// Unity's Invoke calls FlagInit by name 0.1 seconds later, so renaming that method breaks
		// this call without a compile error.
		Invoke("FlagInit", 0.1f);
	}

	/// <summary>
	/// Sends RPCInitClient to others with an attachment count of zero.
	/// </summary>
	public void FlagInit()
	{
		BitStreamPooled stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetStream(false, 11);
		stream.Stream.WriteInt32(0);
		RPCS("RPCInitClient", RPCMode.Others, true, stream);
	}

	/// <summary>
	/// Coroutine that streams every DeploymentData entry to one client in packets of at most
	/// StructureFramePacketLimit attachments. For example, with a limit of 50, 120 attachments go
	/// out as packets of 50, 50 and 20. The static StructureSyncFramePacketCounter is shared by all
	/// managers. When adding the next packet would push it over the limit, the coroutine waits one
	/// frame before sending.
	/// </summary>
	public IEnumerator InitializeClient(NetworkPlayer client)
	{
		int yieldCount = 0;
		int deploymentPacketLimit = ConstructionManager.StructureFramePacketLimit;
		int deploymentCounter = 0;
		while (deploymentCounter < DeploymentData.Count)
		{
			int thisPacketSize = DeploymentData.Count - deploymentCounter;
			if (thisPacketSize > deploymentPacketLimit)
			{
				thisPacketSize = deploymentPacketLimit;
			}
			// Only one frame is yielded. The packet is sent after that, whatever the counter then
			// holds.
			if (ConstructionManager.StructureSyncFramePacketCounter + thisPacketSize > deploymentPacketLimit)
			{
				yieldCount++;
				yield return null;
			}
			BitStreamPooled stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();
			// Packet layout: an Int32 count, then per attachment a UInt16 prefab index, a UInt16
			// local attachment type, an Int64 cell, an SByte rotation key, a Byte local attachment
			// index, and the serialized properties. The receiving side must read in this same
			// order.
			stream.Stream.WriteInt32(thisPacketSize);
			for (int i = 0; i < thisPacketSize; i++)
			{
				AttachmentData attachmentData = DeploymentData[deploymentCounter];
				stream.Stream.WriteUInt16(Singleton<ConstructionAttachmentManager>.Instance.GetIndexFromIdentifier(attachmentData.Prefab.Identifier));
				stream.Stream.WriteUInt16(attachmentData.Prefab.GetLocalAttachmentType());
				stream.Stream.WriteInt64(attachmentData.CommandRow.Cell);
				stream.Stream.WriteSByte(attachmentData.CommandRow.RotationKey);
				stream.Stream.WriteByte(attachmentData.CommandRow.LocalAttachmentIndex);
				attachmentData.Properties.Serialize(stream.Stream);
				deploymentCounter++;
				ConstructionManager.StructureSyncFramePacketCounter++;
			}
			RPCS("RPCInitClient", client, true, stream);
		}
	}

	public override ItemInstance RemoveAttachmentServer(Vector3 anchorPosition)
	{
		// Converts the world anchor position to a cell key and removes by cell.
		long cell = ConstructionUtilities.GetCell(anchorPosition);
		return RemoveAttachmentServer(cell);
	}

	public override ItemInstance RemoveAttachmentServer(long cell)
	{
		// During save loading, no removal RPC goes to peers.
		if (!Singleton<GameSerializer>.Instance.IsLoading)
		{
			this.RPC("RemoveAttachmentRPC", RPCMode.Others, cell);
		}
		ItemInstance result = RemoveAttachmentInternal(cell);
		if (RemovalPoints.Count == 0 && _dynamicStructures.Count == 0)
		{
			_destroyThisFrame = true;
		}
		// Stops a removed attachment from being re-sent in this frame's update batch.
		_updatePropertiesThisFrame.Remove(cell);
		SetModified();
		return result;
	}

	/// <summary>
	/// Returns null for an empty structure, so nothing is saved for it. Each DeploymentData entry
	/// adds one StructureAttachment, even when its Prefab is missing. Such an entry keeps default
	/// fields, so the list length still matches AttachmentCount.
	/// </summary>
	public StructureSerializationContainer GetSerializationContainer()
	{
		if (DeploymentData.Count == 0)
		{
			return null;
		}
		StructureSerializationContainer structureSerializationContainer = new StructureSerializationContainer();
		structureSerializationContainer.Position.Fill(base.transform.position);
		structureSerializationContainer.Rotation.Fill(base.transform.rotation);
		structureSerializationContainer.AttachmentCount = DeploymentData.Count;
		structureSerializationContainer.LastModified = _lastModified;
		for (int i = 0; i < DeploymentData.Count; i++)
		{
			StructureAttachment item = new StructureAttachment();
			structureSerializationContainer.Attachments.Add(item);
			AttachmentData attachmentData = DeploymentData[i];
			if (!attachmentData.Prefab)
			{
				continue;
			}
			item.Identifier = attachmentData.Prefab.Identifier;
			item.Position.Fill(attachmentData.AttachmentPosition);
			item.Rotation.Fill(attachmentData.AttachmentRotation);
			item.Properties = attachmentData.Properties;
			item.Type = attachmentData.Prefab.LocalAttachmentPointType;
			item.LocalAttachmentIndex = attachmentData.LocalAttachmentIndex;
		}
		return structureSerializationContainer;
	}

	/// <summary>
	/// Restores the transform and modification time, then re-attaches each saved attachment. This
	/// goes through whatever cell manager ConstructionManager returns for the attachment's
	/// position, which may be a different manager. An exception on one attachment is logged, and
	/// the loop moves on to the next. If no attachment succeeds, this manager is network-destroyed.
	/// </summary>
	public void ReadSerializationContainer(StructureSerializationContainer container, Version saveVersion)
	{
		base.transform.position = container.Position.V3;
		base.transform.rotation = container.Rotation.Q;
		_lastModified = container.LastModified;
		bool anyAttached = false;
		for (int i = 0; i < container.AttachmentCount; i++)
		{
			StructureAttachment structureAttachment = container.Attachments[i];
			Vector3 attachmentPosition = structureAttachment.Position.V3;
			try
			{
				StructureManagerServer structureManagerServer = Singleton<ConstructionManager>.Instance.GetOrCreateStructureCellManager(attachmentPosition) as StructureManagerServer;
				if (structureManagerServer == null)
				{
					Debug.LogError("StructureManagerServer was null? This should never happen!");
					return;
				}
				structureManagerServer.BeginBatchMode(false);
				structureManagerServer.AttachPassiveObjectServer(structureAttachment.Identifier, attachmentPosition, structureAttachment.Rotation.Q, structureAttachment.Type, structureAttachment.LocalAttachmentIndex);
				if (!structureAttachment.Properties.IsDefault)
				{
					IConstructionAttachment constructionAttachmentWorkingInstance = Singleton<ConstructionAttachmentManager>.Instance.GetConstructionAttachmentWorkingInstance(structureAttachment.Identifier, structureAttachment.Type);
					AttachmentPoint attachmentPoint = constructionAttachmentWorkingInstance.GetLocalAttachmentPoints()[structureAttachment.LocalAttachmentIndex];
					Vector3 anchorPosition = structureAttachment.Position.V3;
					Quaternion anchorRotation = structureAttachment.Rotation.Q;
					// Recovers the object's pose from the saved anchor: rotation = anchor rotation
					// × point rotation, and position = anchor − rotation × point position. The
					// removal point of that pose gives the cell whose properties are restored.
					Quaternion rotation = anchorRotation * attachmentPoint.Rotation;
					Vector3 position = anchorPosition - rotation * attachmentPoint.Position;
					long removalPoint = GetRemovalPoint(position, rotation, constructionAttachmentWorkingInstance);
					structureManagerServer.UpdateAttachmentServer(removalPoint, structureAttachment.Properties);
				}
				anyAttached = true;
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}
		if (!anyAttached)
		{
			Debug.Log(string.Format("Cleaning empty structuremanager. Expected attachment count was {0}", container.AttachmentCount), this);
			Singleton<HNetworkManager>.Instance.NetDestroy(base.networkView);
		}
	}

	/// <summary>
	/// Uses the prefab's first RemovalPoint attachment point to find the object's quantized world
	/// position and cell. ConstructionManager must already know a removal point at that cell.
	/// Health zero removes the attachment, plays a destruction effect and returns true. Otherwise
	/// it appends an Update row to BufferRows, applies it, and queues the properties for LateUpdate
	/// unless a save is loading. Every other path returns false.
	/// </summary>
	public bool UpdateAttachmentServer(AttachmentData attachmentData)
	{
		// This only logs; the method still runs on a client.
		if (!Network.isServer)
		{
			Debug.LogError("This should never be called on the client!");
		}
		AttachmentPoint? attachmentPoint = null;
		List<AttachmentPoint> attachmentPoints = attachmentData.Prefab.GetAttachmentPoints();
		for (int i = 0; i < attachmentPoints.Count; i++)
		{
			AttachmentPoint point = attachmentPoints[i];
			if (point.Type == AttachmentPointTypeManager.Get("RemovalPoint"))
			{
				attachmentPoint = point;
				break;
			}
		}
		if (!attachmentPoint.HasValue)
		{
			Debug.LogError("Failed to find valid removal point!");
			return false;
		}
		Vector3 objectPosition = attachmentData.ObjectPosition;
		Quaternion objectRotation = attachmentData.ObjectRotation;
		Vector3 position;
		long cell;
		AttachmentProperties properties;
		StructureCommandBufferRow commandRow;
		AttachmentPoint removalPoint = attachmentPoint.Value;
		position = ConstructionUtilities.QuantizePosition(objectPosition + objectRotation * removalPoint.Position);
		cell = ConstructionUtilities.GetCell(position);
		if (!Singleton<ConstructionManager>.Instance.AttachmentPoints[AttachmentPointTypeManager.Get("RemovalPoint")].ContainsKey(cell))
		{
			Debug.LogError("No removal point found at " + position);
			DebugHelper.DrawCube(position, Vector3.one * 0.125f, Quaternion.identity, Color.red, 500f);
			return false;
		}
		// ushort.MinValue is 0, so this is the destroyed case.
		if (attachmentData.Properties.Health == ushort.MinValue)
		{
			RemoveAttachmentServer(cell);
			Singleton<EffectManagerServer>.Instance.DestructionServer(attachmentData.ObjectPosition, attachmentData.Prefab.GetMaterialType());
			return true;
		}
		properties = attachmentData.Properties;
		commandRow = new StructureCommandBufferRow
		{
			Cell = cell,
			CommandType = StructureCommandBufferRow.ECommandType.Update,
			Properties = properties
		};
		attachmentData.Properties.IsDefault = false;
		BufferRows.AddLast(commandRow);
		UpdateAttachmentInternal(commandRow);
		if (Singleton<GameSerializer>.Instance.IsLoading)
		{
			return false;
		}
		// Replaces any earlier pending update for this cell in the same frame.
		_updatePropertiesThisFrame[cell] = properties;
		return false;
	}

	/// <summary>
	/// Overwrites the properties of the attachment at the cell, if there is one.
	/// SetAttachmentPropertiesDirty is called either way and gets null when the cell is empty.
	/// </summary>
	public void UpdateAttachmentServer(long cell, AttachmentProperties properties)
	{
		AttachmentData attachmentDataFromCell = GetAttachmentDataFromCell(cell);
		if (attachmentDataFromCell != null)
		{
			attachmentDataFromCell.Properties = properties;
		}
		SetAttachmentPropertiesDirty(attachmentDataFromCell);
	}

	public void ForceColliderUpdate()
	{
		_colliderManager.RebuildDirtyMeshes(force: true);
	}

	/// <summary>
	/// Decay tick that returns 1 when an attachment took damage and 0 otherwise. It skips when
	/// decay is off, the structure is empty, an ownership stake covers the position, or the
	/// structure changed recently. Hits are spaced StructureDecayFrequency divided by the
	/// attachment count apart, so each attachment averages one hit per StructureDecayFrequency. For
	/// example, 600 with 20 attachments gives a random attachment a hit every 30 seconds.
	/// </summary>
	public override float SlowUpdate(float tickSizes)
	{
		if (!ConstructionManager.StructureDecayEnabled || DeploymentData.Count == 0 || Singleton<ConstructionManager>.Instance.GetOwnerStake(base.transform.position))
		{
			return 0f;
		}
		int now = DateTimeX.ToUtcInt(DateTime.UtcNow);
		if (now < _lastModified + ConstructionManager.StructureDecayModifyTime)
		{
			return 0f;
		}
		float decayInterval = ConstructionManager.StructureDecayFrequency / DeploymentData.Count;
		float time = Time.time;
		if (time - decayInterval < _lastDecay)
		{
			return 0f;
		}
		AttachmentData attachmentData = DeploymentData.Random();
		// Damage is random within StructureDecayDamage x..y. UpdateAttachmentServer then removes
		// the attachment at zero health or broadcasts its new properties.
		attachmentData.DoDamage(UnityEngine.Random.Range(ConstructionManager.StructureDecayDamage.x, ConstructionManager.StructureDecayDamage.y), 1f);
		UpdateAttachmentServer(attachmentData);
		_lastDecay = time;
		return 1f;
	}

	protected override void SetModified()
	{
		_lastModified = DateTimeX.ToUtcInt(DateTime.UtcNow);
	}

	public int GetLastModified()
	{
		return _lastModified;
	}

	/// <summary>
	/// Replies to the sender with true when no ownership stake covers this position. Otherwise the
	/// answer is whether the sender's identity is in the stake's authorized players. A sender with
	/// no identity gets no reply.
	/// </summary>
	[RPC]
	public void RequestAuthCheck(NetworkMessageInfo info)
	{
		PlayerIdentity identity = Singleton<GameManager>.Instance.GetIdentity(info.sender);
		if (identity == null)
		{
			return;
		}
		OwnershipStakeServer ownerStake = Singleton<ConstructionManager>.Instance.GetOwnerStake(base.transform.position);
		bool authorized = true;
		if (ownerStake != null)
		{
			authorized = ownerStake.AuthorizedPlayers.Contains(identity);
		}
		this.RPC("SendAuthCheck", info.sender, authorized);
	}
}
