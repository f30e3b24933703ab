/*
 * Singleton that holds construction state shared by client and server. It keeps attachment-point
 * counts per type, cell and rotation key; one structure manager per 40 m ownership cell; ownership
 * stakes; locked attachments; and per-type structure cost limits. Awake hooks GameManager events
 * and OnDestroy unhooks them. OnLevelLoadStart creates the per-type attachment tables that later
 * lookups index directly, and Reset clears everything. When a client joins, the server initialises
 * the client from each server structure manager and then calls BuildStructures. The client
 * processes every manager's command buffer and calls StructureBuildCompleted, which marks the
 * session loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uLink;
using BitStream = uLink.BitStream;
using Network = uLink.Network;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using RPCMode = uLink.RPCMode;

public class ConstructionManager : Singleton<ConstructionManager>
{
	/// <summary>
	/// Default per-type cost limits. The server changes them in SetStructureComplexityLimitServer
	/// and sends them out, and clients overwrite their copy in RPCSetStructureComplexityLimit.
	/// </summary>
	public static Dictionary<EStructureCostType, uint> StructureCostLimits = new Dictionary<EStructureCostType, uint>
	{
		{EStructureCostType.Structure, 50000u},
		{EStructureCostType.Machine, 200u},
		{EStructureCostType.Plant, 25u}
	};

	public static int StructureFramePacketLimit = 200;
	public static bool StructureDecayEnabled = true;
	public static float StructureDecayFrequency = 600f;
	public static Vector2 StructureDecayDamage = new Vector2(5f, 10f);
	/// <summary>
	/// 60 × 60 × 24 = 86400 seconds.
	/// </summary>
	public static float StructureDecayModifyTime = 60 * 60 * 24f;
	/// <summary>
	/// Reset to zero in every LateUpdate, so it only counts within the current frame.
	/// </summary>
	public static int StructureSyncFramePacketCounter;

	/// <summary>
	/// Keyed by the 40 m cell from ConstructionUtilities.GetOwnershipCell.
	/// </summary>
	public Dictionary<int, OwnershipStakeServer> OwnershipCells = new Dictionary<int, OwnershipStakeServer>();
	public static Dictionary<string, DynamicStructure> DynamicStructureManagerCache = new Dictionary<string, DynamicStructure>();

	/// <summary>
	/// Indexed by attachment point type, then by quarter-metre cell key, then by rotation key
	/// inside the mapping. The type level is indexed directly, so a type must be added by
	/// OnLevelLoadStart before any register, lookup or unregister call.
	/// </summary>
	public Dictionary<ushort, Dictionary<long, RotationKeyAttachmentMapping>> AttachmentPoints = new Dictionary<ushort, Dictionary<long, RotationKeyAttachmentMapping>>();

	/// <summary>
	/// Keyed by 40 m ownership cell, with at most one structure manager per cell.
	/// </summary>
	private readonly Dictionary<int, StructureManager> _structureCells = new Dictionary<int, StructureManager>();
	/// <summary>
	/// Holds the removal-point cell keys of locked attachments.
	/// </summary>
	private HashSet<long> _lockedAttachments = new HashSet<long>();
	/// <summary>
	/// Reused across calls to BuildStructureMeshes and cleared at its start.
	/// </summary>
	private List<StructureManager> _structureManagerCache;
	public Collider MagicalAnchorRaycastCollider;
	public Transform MagicalAnchorRaycastColliderTransform;
	public OwnershipCellVisualisation OwnershipCellVisualisation;
	public Mesh NoBuildCube;
	public Material ErrorMaterial;
	public bool SyncReceived;

	public override void Awake()
	{
		base.Awake();
		MagicalAnchorRaycastColliderTransform = MagicalAnchorRaycastCollider.transform;
		GameManager.Instance.OnGameStateChange += OnGameStateChange;
		GameManager.Instance.OnGameReset += Reset;
		GameManager.Instance.OnLevelLoadStart += OnLevelLoadStart;
	}

	private void OnGameStateChange(EGameState oldState, EGameState newState)
	{
		if (newState == EGameState.ClientReady)
		{
			// Once the client is ready, it asks the server for the current cost limits. The server
			// answers through InvalidateBuildLimits.
			RPC("RPCRequestBuildLimitSync", RPCMode.Server);
		}
	}

	private void OnLevelLoadStart()
	{
		// Dictionary.Add throws on a duplicate key, so AttachmentPoints must be empty here. Reset
		// clears it.
		Dictionary<ushort, string>.Enumerator enumerator = AttachmentPointTypeManager.GetBase().GetFirstEnumerator();
		while (enumerator.MoveNext())
		{
			AttachmentPoints.Add(enumerator.Current.Key, new Dictionary<long, RotationKeyAttachmentMapping>());
		}
		// Stays false until the server's BuildStructures call reaches this client.
		SyncReceived = false;
	}

	public void VisualizeOwnershipCell(int cell, float height)
	{
		OwnershipCellVisualisation.SetCell(cell, height);
	}

	public void DisableOwnershipCellVisualisation()
	{
		if (OwnershipCellVisualisation != null)
		{
			OwnershipCellVisualisation.Disable();
		}
	}

	/// <summary>
	/// Adds weight to the count for this cell, type and rotation key, creating the entry on first
	/// use. Whenever the count is at or above Threshold after the call, the whole mapping goes to
	/// AttachmentProximityManager. For example, weights 5 then 3 reach 8, so the second call
	/// registers.
	/// </summary>
	public void RegisterAttachmentPoint(long cell, ushort type, IStructureManager manager, sbyte rotationKey, byte weight)
	{
		RotationKeyAttachmentMapping rotationKeyAttachmentMapping = GetAttachmentPointData(cell, type);
		if (rotationKeyAttachmentMapping.ContainsKey(rotationKey))
		{
			// StructureAttachmentPoint is a class, so this changes the stored entry in place.
			rotationKeyAttachmentMapping[rotationKey].Count += weight;
		}
		else
		{
			StructureAttachmentPoint structureAttachmentPoint = new StructureAttachmentPoint
			{
				Structure = manager,
				RotationKey = rotationKey,
				Count = weight
			};

			AttachmentPoints[type][cell][rotationKey] = structureAttachmentPoint;
		}
		if (rotationKeyAttachmentMapping[rotationKey].Count >= StructureAttachmentPoint.Threshold)
		{
			Singleton<AttachmentProximityManager>.Instance.RegisterAttachmentPoint(cell, type, rotationKeyAttachmentMapping);
		}
	}

	/// <summary>
	/// Any lookup adds an empty mapping for a missing cell, so reads also grow the table. A type
	/// with no table throws KeyNotFoundException.
	/// </summary>
	public RotationKeyAttachmentMapping GetAttachmentPointData(long cell, ushort type)
	{
		RotationKeyAttachmentMapping rotationKeyAttachmentMapping;
		if (!AttachmentPoints[type].TryGetValue(cell, out rotationKeyAttachmentMapping))
		{
			rotationKeyAttachmentMapping = new RotationKeyAttachmentMapping();
			AttachmentPoints[type][cell] = rotationKeyAttachmentMapping;
		}

		return rotationKeyAttachmentMapping;
	}

	/// <summary>
	/// Reverses RegisterAttachmentPoint. It drops the proximity registration when the count falls
	/// below Threshold, removes the rotation entry at 0, and removes the cell once its mapping is
	/// empty. For example, a count of 10 with weight 4 leaves 6, which is below 8, so the cell is
	/// unregistered from proximity but the entry stays.
	/// </summary>
	public void UnRegisterAttachmentPoint(long cell, ushort type, sbyte rotationkey, byte weight)
	{
		if (weight == 0)
		{
			// Only logs; the subtraction below still runs.
			Debug.LogError("Attachment point weight was zero - this should never happen!");
		}
		RotationKeyAttachmentMapping rotationKeyAttachmentMapping = GetAttachmentPointData(cell, type);
		if (!rotationKeyAttachmentMapping.ContainsKey(rotationkey))
		{
			return;
		}

		rotationKeyAttachmentMapping[rotationkey].Count -= weight;
		if (rotationKeyAttachmentMapping[rotationkey].Count < StructureAttachmentPoint.Threshold)
		{
			Singleton<AttachmentProximityManager>.Instance.UnRegisterAttachmentPoint(cell, type);
		}
		if (rotationKeyAttachmentMapping[rotationkey].Count == 0)
		{
			rotationKeyAttachmentMapping.Remove(rotationkey);
		}
		if (rotationKeyAttachmentMapping.GetCount() == 0)
		{
			AttachmentPoints[type].Remove(cell);
		}
	}

	/// <summary>
	/// Returns null when no stake is stored for the position's 40 m cell.
	/// </summary>
	public OwnershipStakeServer GetOwnerStake(Vector3 vector3)
	{
		OwnershipStakeServer ownershipStake;
		OwnershipCells.TryGetValue(ConstructionUtilities.GetOwnershipCell(vector3), out ownershipStake);
		return ownershipStake;
	}


	/// <summary>
	/// Reset everything related to current grid
	/// </summary>
	public void Reset()
	{
		Singleton<AttachmentProximityManager>.Instance.DeActivateAll();
		Singleton<ConstructionAttachmentManager>.Instance.ClearData();
		Singleton<MachineNetworkManager>.Instance.ClearData();
		AttachmentPointTypeManager.ClearCustomTypes();
		DisableOwnershipCellVisualisation();
		AttachmentPoints.Clear();
		OwnershipCells.Clear();
		_structureCells.Clear();
		_lockedAttachments.Clear();
	}

	/// <summary>
	/// Creates the manager over the network when the cell has none or the stored one compares equal
	/// to null, which Unity does for destroyed objects. The new manager is then stored under that
	/// cell.
	/// </summary>
	public StructureManager GetOrCreateStructureCellManager(Vector3 position)
	{
		StructureManager structureManager;
		int cell = ConstructionUtilities.GetOwnershipCell(position);

		if (!_structureCells.TryGetValue(cell, out structureManager) || structureManager == null)
		{
			structureManager = Singleton<HNetworkManager>.Instance.NetInstantiate("StructureManager", position, Quaternion.identity, GameManager.GetSceneTime()).GetComponent<StructureManager>();
			RegisterStructureManager(cell, structureManager);
		}

		return structureManager;
	}

	public void RegisterStructureManager(int cell, StructureManager structureManager)
	{
		// Overwrites any manager already stored for the cell.
		_structureCells[cell] = structureManager;
	}

	public StructureManager GetStructureCellManager(Vector3 position)
	{
		StructureManager structureManager;
		// Unlike GetOrCreateStructureCellManager, this never creates a manager and returns null
		// for an empty cell.
		_structureCells.TryGetValue(ConstructionUtilities.GetOwnershipCell(position), out structureManager);

		return structureManager;
	}

	// **************************************************************
	// Client And Server Communication
	// **************************************************************

	public IEnumerator InitClientStructures(PlayerSession session)
	{
		// The tracked managers are copied into a list first because the loop below yields. A
		// Dictionary enumerator held across frames would throw if the dictionary changed
		// meanwhile.
		List<StructureManager> structureManagers = new List<StructureManager>();

		Dictionary<Transform, StructureManager>.Enumerator structureEnumator = RefTrackedBehavior<StructureManager>.GetEnumerator();

		while (structureEnumator.MoveNext())
		{
			structureManagers.Add(structureEnumator.Current.Value);
		}

		for (int i = 0; i < structureManagers.Count; i++)
		{
			// Only StructureManagerServer instances are initialised; the cast turns any other
			// manager into null, and it is skipped.
			StructureManagerServer structureManager = structureManagers[i] as StructureManagerServer;

			// Connection is checked before each manager, so a disconnect stops sending partway
			// through.
			if (!session.Player.isConnected)
			{
				Debug.Log("Client disconnected, aborting");
				yield break;
			}

			if (structureManager != null)
			{
				// Waits for each manager's client initialisation to finish before starting the
				// next one.
				yield return StartCoroutine(structureManager.InitializeClient(session.Player));
			}
		}

		if (!session.Player.isConnected)
		{
			Debug.Log("Client disconnected, aborting");

			yield break;
		}

		// Sent only after every manager has been initialised for this player.
		RPC("BuildStructures", session.Player);
	}

	[RPC]
	public void BuildStructures()
	{
		// Runs on clients only; the server already has its structures.
		if (Network.isServer)
		{
			return;
		}

		SyncReceived = true;
		// Processing runs as a coroutine so that the loading screen can update between managers.
		StartCoroutine(BuildStructureMeshes());
	}

	public IEnumerator BuildStructureMeshes()
	{
		if (_structureManagerCache == null)
		{
			_structureManagerCache = new List<StructureManager>();
		}

		_structureManagerCache.Clear();
		Debug.Log("Combining Structure Prefabs");

		yield return new WaitForSeconds(1f);

		Dictionary<Transform, StructureManager>.Enumerator structureEnumerator = RefTrackedBehavior<StructureManager>.GetEnumerator();

		while (structureEnumerator.MoveNext())
		{
			_structureManagerCache.Add(structureEnumerator.Current.Value);
		}

		for (int i = 0; i < _structureManagerCache.Count; i++)
		{
			// With 20 managers, i = 5 gives 0.25, which shows as 25%.
			var percentageFull = (float) i/(float) _structureManagerCache.Count;

			Singleton<GameManager>.Instance.LoadingText = string.Format("Combining Structure Prefabs: {0}%", Mathf.Round(percentageFull*100));
			Singleton<GameManager>.Instance.LoadingProgress = percentageFull;

			// Subtracts whole units until LoadingProgress is at most 1.
			while (Singleton<GameManager>.Instance.LoadingProgress > 1f)
			{
				Singleton<GameManager>.Instance.LoadingProgress--;
			}

			StructureManager structureManager = _structureManagerCache[i];
			// Also skips entries whose Unity object was destroyed after the list was filled.
			if (structureManager && structureManager != null && !structureManager.Equals(null))
			{
				// Processes one manager per frame: its buffered commands are applied and then
				// batch mode ends.
				structureManager.ProcessCommandBuffer();
				structureManager.EndBatchMode();
				yield return null;
			}
		}

		Debug.Log(" Completed");

		// Tells the server that this client finished building, which leads to
		// StructureBuildCompleted there.
		RPC("StructureBuildCompleted", RPCMode.Server);

		Singleton<GameManager>.Instance.LoadingText = "Requesting Spawn";
		Singleton<GameManager>.Instance.LoadingProgress = 1f;
		Debug.Log(Singleton<GameManager>.Instance.LoadingText);
	}

	[RPC]
	public void StructureBuildCompleted(NetworkMessageInfo info)
	{
		Debug.Log("Player requesting spawn.");
		// The sender must map to a known identity; otherwise the player is disconnected.
		PlayerIdentity identity = GameManager.Instance.GetIdentity(info.sender);

		if (identity == null)
		{
			Debug.LogError("StructureBuildCompleted failed, no identity");
			StartCoroutine(Singleton<GameManager>.Instance.DisconnectPlayerSync(info.sender, "StructureBuildCompleted failed, no identity"));
			return;
		}

		// Marks the sender's session as loaded.
		identity.ConnectedSession.IsLoaded = true;
	}

	/// <summary>
	/// Removes every rotation entry of a cell for one type at once, without touching
	/// AttachmentProximityManager.
	/// </summary>
	public void UnRegisterAllAttachmentPoints(long cell, ushort type)
	{
		if (!AttachmentPoints[type].Remove(cell))
		{
			Debug.LogError("Tried to unregister point but it didn't exist?");
		}
	}

	public void GetStructureComplexityLimitClient(EStructureCostType type)
	{
		RPC("RPCGetStructureComplexityLimitProxy", RPCMode.Server, type);
	}

	/// <summary>
	/// Server only. It stores the new limit and broadcasts the whole table by passing null to
	/// InvalidateBuildLimits.
	/// </summary>
	public void SetStructureComplexityLimitServer(EStructureCostType type, uint limit)
	{
		if (Network.isClient)
		{
			Debug.LogError("This must be executed on the server!");

			return;
		}

		StructureCostLimits[type] = limit;
		InvalidateBuildLimits(null);

		Debug.Log($"Set Structure Complexity Limit {type} to {limit}");
	}

	[RPC]
	public void RPCRequestBuildLimitSync(NetworkMessageInfo info)
	{
		if (!Network.isServer)
		{
			Debug.LogError("Must be executed on the server!");

			return;
		}

		InvalidateBuildLimits(info);
	}

	/// <summary>
	/// Writes the limit count followed by one (type as Int32, limit as UInt32) pair per entry. With
	/// the three default types, that is 4 + 3 × 8 = 28 bytes. A null info broadcasts to all other
	/// connections as a buffered call; otherwise only the requesting player receives it.
	/// </summary>
	private void InvalidateBuildLimits(NetworkMessageInfo info)
	{
		BitStreamPooled stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetStream(true, 28);

		stream.Stream.WriteInt32(StructureCostLimits.Count);
		Dictionary<EStructureCostType, uint>.Enumerator costTypeEnumerator = StructureCostLimits.GetEnumerator();
		while (costTypeEnumerator.MoveNext())
		{
			stream.Stream.WriteInt32((int) costTypeEnumerator.Current.Key);
			stream.Stream.WriteUInt32(costTypeEnumerator.Current.Value);
		}

		if (info == null)
		{
			// Earlier buffered copies are removed first, so a player who connects later receives
			// only the latest table.
			RemoveRPCsByName("RPCSetStructureComplexityLimit");
			RPCS("RPCSetStructureComplexityLimit", RPCMode.OthersBuffered, true, stream);
		} else {
			RPCS("RPCSetStructureComplexityLimit", info.sender, true, stream);
		}
	}

	[RPC]
	public void RPCSetStructureComplexityLimit(BitStream stream)
	{
		if (!Network.isClient)
		{
			Debug.LogError("Must be executed on the client!");

			return;
		}

		// Reads in the same order InvalidateBuildLimits writes. Types not in the stream keep their
		// local values.
		int count = stream.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			EStructureCostType structureCostType = (EStructureCostType) stream.ReadInt32();
			uint limit = stream.ReadUInt32();

			StructureCostLimits[structureCostType] = limit;
		}
	}

	public void LateUpdate()
	{
		StructureSyncFramePacketCounter = 0;
	}

	/// <summary>
	/// Locks are keyed by the removal-point cell. This call logs when no removal point is found,
	/// and then long.MaxValue becomes the key.
	/// </summary>
	public void LockAttachment(AttachmentData data)
	{
		_lockedAttachments.Add(ConstructionUtilities.GetRemovalPointFromAttachmentData(data));
	}

	public void UnlockAttachment(AttachmentData data)
	{
		// Suppresses the lookup error, so unlocking an attachment without a registered removal
		// point removes the long.MaxValue key instead.
		_lockedAttachments.Remove(ConstructionUtilities.GetRemovalPointFromAttachmentData(data, true));
	}

	public bool IsAttachmentLocked(long removalPointCell)
	{
		return _lockedAttachments.Contains(removalPointCell);
	}

	public bool IsAttachmentLocked(AttachmentData data)
	{
		return _lockedAttachments.Contains(ConstructionUtilities.GetRemovalPointFromAttachmentData(data, true));
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Unhooks the three handlers added in Awake only if a GameManager instance still exists.
		if (GameManager.HasInstance())
		{
			GameManager.Instance.OnGameStateChange -= OnGameStateChange;
			GameManager.Instance.OnGameReset -= Reset;
			GameManager.Instance.OnLevelLoadStart -= OnLevelLoadStart;
		}
	}

}
