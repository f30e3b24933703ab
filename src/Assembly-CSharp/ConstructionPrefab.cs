/*
 * Holds the attachment variants loaded for the current construction identifier, keyed by local
 * attachment type, and tracks which one is focused. SetAttachmentIdentifier resets proximity
 * scanning, the mover and every validator, then refills the dictionary through AddAttachment,
 * which also focuses each added type in turn. ValidatePosition chains several checks and stops at
 * the first failure: an origin check, a structure complexity limit, the mover's target point,
 * every validator, and a check for a removal point that clashes with an existing one. Placement
 * properties always come from the focused attachment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class ConstructionPrefab : HurtMonoBehavior
{
	[NonSerialized]
	public ConstructionAttachmentIdentifier CurrentIdentifier;
	[NonSerialized]
	public ushort CurrentFocusedType;
	/// <summary>
	/// GetCurrentPlacementProperties and the validation methods index this directly by
	/// CurrentFocusedType, so that key must exist when they run.
	/// </summary>
	public Dictionary<ushort, IConstructionAttachment> CurrentAttachments;
	protected PlayerIdentity OwnerPlayerIdentity;
	protected Transform OwnerPlayer;
    public IConstructionPrefabMover Mover;
	private List<IConstructionPrefabValidator> _validators;

	private bool _hasCache;
	private bool _validPositionCache;

	public virtual PlacementProperties GetCurrentPlacementProperties()
	{
		return CurrentAttachments[CurrentFocusedType].GetConstructionAttachmentProperties().PlacementProperties;
	}

	/// <summary>
	/// On the server, if the owner has no player entity, LateDestroy is scheduled 0.1 seconds later
	/// instead of setting OwnerPlayer; a client in that case leaves OwnerPlayer unset.
	/// </summary>
	protected virtual void OnNetInstantiate()
	{
		CurrentIdentifier = new ConstructionAttachmentIdentifier();
		OwnerPlayerIdentity = Singleton<GameManager>.Instance.GetIdentity(networkView.owner);

		GameObject playerEntity = GameManagerUtilities.GetPlayerEntity(networkView.owner);
		if (playerEntity != null)
		{
			OwnerPlayer = playerEntity.transform;
		}
		else if (uLink.Network.isServer)
		{
			Invoke("LateDestroy", 0.1f);
			return;
		}
	}

	public virtual List<AttachmentPoint> GetCurrentLocalPoints()
	{
		// Returns null instead of throwing when nothing is loaded or the focused type has no
		// entry.
		if (CurrentAttachments == null)
		{
			return null;
		}

		IConstructionAttachment current;
		if (!CurrentAttachments.TryGetValue(CurrentFocusedType, out current))
		{
			return null;
		}
		return current.GetLocalAttachmentPoints();
	}

  /// <summary>
  /// Same lookup as GetCurrentLocalPoints but for any type; the seed-item path in the mover uses a
  /// non-null result to test whether a type exists.
  /// </summary>
  public virtual List<AttachmentPoint> GetOverridenAttachmentPoints(ushort type)
  {
		if (CurrentAttachments == null)
		{
			return null;
		}

		IConstructionAttachment current;
		if (!CurrentAttachments.TryGetValue(type, out current))
		{
			return null;
		}
		return current.GetLocalAttachmentPoints();
  }

	public virtual void Awake()
	{
		// Validators and the mover are looked up on this same GameObject, so they must be attached
		// to it.
		_validators = new List<IConstructionPrefabValidator>(gameObject.GetComponentsByInterface<IConstructionPrefabValidator>());
    Mover = gameObject.GetComponentByInterface<IConstructionPrefabMover>();

		CurrentAttachments = new Dictionary<ushort, IConstructionAttachment>();
	}

	protected void ClearValidationCache()
	{
		_hasCache = false;
	}

  protected virtual bool ValidatePosition()
  {
    if (!_hasCache)
    {
      _validPositionCache = ValidateInternal();
    }

    return _validPositionCache;
  }

  private bool ValidateInternal()
  {
    // A prefab still at the world origin counts as unplaced; the mover's Reset moves this
    // GameObject there.
    if(transform.position == Vector3.zero)
      return false;

    IConstructionAttachment attachment = CurrentAttachments[CurrentFocusedType];
    PlacementProperties currentPlacementProperties = attachment.GetConstructionAttachmentProperties().PlacementProperties;

    // check to see if we're overlapping with too many structures
    if(!currentPlacementProperties.IgnoreComplexityLimit)
    {
			StructureManager structureAt = Singleton<ConstructionManager>.Instance.GetStructureCellManager(transform.position);
			
      // The complexity check is skipped when no structure manager is found for this position.
      if(structureAt)
      {
        if(structureAt.IsTooComplex(attachment.GetBuildLimitConfig().Type))
        {
          return false;
        }
      }
    }

		AttachmentPoint targetAttachmentPoint = Mover.GetTargetAttachmentPoint();
    // The movers zero their target whenever they find no usable spot, so a zero position means
    // there is nothing to place against.
    if(targetAttachmentPoint.Position == Vector3.zero)
    {
      return false;
    }

    // check the validators 
		for (int i = 0; i < _validators.Count; i++)
		{
			IConstructionPrefabValidator current = _validators[i];
      // Each validator receives the owner before IsValid is called.
      current.SetOwner(OwnerPlayer);
			if (!_validators[i].IsValid())
			{
				return false;
			}
		}

    // check duplicate antipoints
    return !HasDuplicateRemovalPoint();
  }

  protected virtual bool HasDuplicateRemovalPoint()
  {
    IConstructionAttachment currentAttachment = CurrentAttachments[CurrentFocusedType];
    
    if (currentAttachment != null)
    {
      AttachmentPoint? antiPointMaybe = currentAttachment.GetRemovalPoint();
      
      if(!antiPointMaybe.HasValue)
      {
        return false;
      }
      
      // Converts the local removal point to world space; for example, local (0,0,1) under a 90°
      // yaw at (10,0,0) becomes (11,0,0).
      Vector3 position = this.transform.position + (this.transform.rotation * antiPointMaybe.Value.Position);
      
      long cell = ConstructionUtilities.GetCell(position);
      
      // A removal point already registered in the same cell makes this placement a duplicate, so
      // validation fails.
      if(Singleton<ConstructionManager>.Instance.AttachmentPoints[AttachmentPointTypeManager.Get("RemovalPoint")].ContainsKey(cell))
      {
        DebugHelper.Dump("Duplicate Removal Point detected!", DebugHelper.Type.ConstructionSystem, DebugLoggingLevel.High);
        DebugHelper.DrawCube(ConstructionUtilities.GetVectorFromCell(cell), Vector3.one * 0.125f, Quaternion.identity, Color.red, 1.0f);  

        return true;
      }
    }

    return false;
  }

	public virtual void SetCurrentFocusedType(ushort type)
	{
		// Unknown types are ignored and the previous focus is kept, so validators hear only about
		// accepted changes.
		if(!CurrentAttachments.ContainsKey(type))
			return;

		CurrentFocusedType = type;
    
    if(!(CurrentAttachments.ContainsKey(type)))
    {
      Debug.LogError(string.Format("CurrentAttachments didn't contain type {0}. Identifier was {1}.", type, CurrentIdentifier), this);
      return;
    }

    for (int i = 0; i < _validators.Count; i++)
    {
      _validators[i].SetFocusedAttachmentType(CurrentFocusedType);
    }
	}

  /// <summary>
  /// Sets the attachment identifier, reinitialises the attachment point list and resets any settings 
  /// </summary>
	public virtual void SetAttachmentIdentifier(ConstructionAttachmentIdentifier identifier)
	{
		// Setting the same identifier again does nothing, so the mover, validators and proximity
		// scanning keep their state.
		if (identifier.Equals(CurrentIdentifier))
		{
			return;
		}

		CurrentIdentifier = identifier;

		CurrentAttachments.Clear();

    // All old state is cleared before reloading, so no attachment type from the previous
    // identifier stays active.
    Singleton<AttachmentProximityManager>.Instance.DeActivateAll();

		Mover.Reset();

		for (int i = 0; i < _validators.Count; i++)
		{
			_validators[i].Reset();
		}

		Dictionary<ushort, IConstructionAttachment> dictionary = Singleton<ConstructionAttachmentManager>.Instance.GetAttachmentPrefabsFromIdentifier(CurrentIdentifier);
		if (dictionary == null)
		{
			Debug.LogError("Failed to fetch attachments for " + CurrentIdentifier, this);
			return;
		}

		Dictionary<ushort, IConstructionAttachment>.Enumerator enumerator = dictionary.GetEnumerator();
		// Each added attachment becomes focused in turn, so the focus after this loop depends on
		// the dictionary's enumeration order.
		while (enumerator.MoveNext())
		{
			AddAttachment(enumerator.Current.Value);
		}
	}

  protected virtual void AddAttachment(IConstructionAttachment attachment)
  {
    ushort localAttachmentType = attachment.GetLocalAttachmentType();
    // A later attachment with the same local type replaces the earlier one.
    CurrentAttachments[localAttachmentType] = attachment;

    for (int i = 0; i < _validators.Count; i++)
    {
      _validators[i].AddAttachment(attachment);
    }

    SetCurrentFocusedType(attachment.GetLocalAttachmentType());

    // Proximity scanning is turned on only on the owning client, and only for types whose
    // placement properties ask for it.
    if (uLink.Network.isClient && networkView.isOwner)
    {
      PlacementProperties currentPlacementProperties = GetCurrentPlacementProperties();
      if (currentPlacementProperties.NeedsAttachmentScan)
      {
        Singleton<AttachmentProximityManager>.Instance.ActivateType(localAttachmentType);
      }
    }
  }

	/// <summary>
	/// Resets the construction prefab's internal configuration so it can be reused
	/// </summary>
	protected virtual void Reset()
	{
		Debug.Log("Reset construction prefab " + name, this);

    Singleton<AttachmentProximityManager>.Instance.DeActivateAll();
		// This runs before the dictionary is cleared, and SetCurrentFocusedType ignores unknown
		// types, so focus changes only if a Disabled entry is loaded.
		SetCurrentFocusedType(AttachmentPointTypeManager.Get("Disabled"));
		_hasCache = false;

		CurrentAttachments.Clear();

		Mover.Reset();
		foreach (IConstructionPrefabValidator current in _validators)
		{
			current.Reset();
		}
	}
	
	public void LateUpdate()
	{
		// Clears the cache flag once per frame, so the next ValidatePosition recomputes its
		// result.
		_hasCache = false;
	}

  public uint GetCurrentComplexity()
  {
    // Returns 0 when nothing is loaded; if the focused type is missing it falls back to the first
    // entry, and the cost comes from the manager's working instance for that attachment's
    // GameObject.
    if(CurrentAttachments == null || CurrentAttachments.Count == 0)
      return 0;

    IConstructionAttachment attachment;
    if(!CurrentAttachments.TryGetValue(CurrentFocusedType, out attachment))
    {
      attachment = CurrentAttachments.First().Value;
    }

    IConstructionAttachment workingInstance = Singleton<ConstructionAttachmentManager>.Instance.GetConstructionAttachmentWorkingInstance(attachment.GetGameObject());
    
    return workingInstance.GetBuildLimitCost();
  }
}
