using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Holds the fluid and binary effects of one entity. When TickSelf is set, a load balancer calls
/// SlowUpdate.
/// </summary>
public class EntityStats : RefTrackedBehavior<EntityStats>, ISlowUpdatable
{

	public float TickRate = 1;

	public bool SelfClearBinaryEffects = true;

	public bool TickSelf = true;
	public bool SyncProxyBinaryEffects;
	public bool GuaranteedLoadBalancing;

	[NonSerialized]
	public float ThinkCoefficient = 1;

	[NonSerialized]
	public bool NeedsOwnerUpdate;

	[NonSerialized]
	public bool NeedsProxyUpdate;

	protected EntityStatsBuilder[] Builders;
	public EntityStatsBuilderObject[] BuilderObjects;

	private bool _initialized = false;

	private readonly Dictionary<EEntityFluidEffectType, IEntityFluidEffect> _fluidEffects;
	private readonly Dictionary<EHitboxItem, Dictionary<EEntityFluidEffectType, IEntityFluidEffect>> _hitboxBoundfluidEffects;
	private readonly Dictionary<EEntityBinaryEffectType, BinaryEffectInstance> _binaryEffects;

	private readonly List<EEntityBinaryEffectType> _removedBinaryItems;
	private List<IEntityFluidEffect> _fluidEffectList;


	private List<EEntityBinaryEffectType> _proxyCache;

	public event EventPublished OnEventPublished;

	public EntityStats()
	{
		// Effect dictionaries are built in the constructor, so they exist before Awake runs the
		// builders.
		_fluidEffects = new Dictionary<EEntityFluidEffectType, IEntityFluidEffect>(new EEntityFluidEffectTypeComparer());
		_binaryEffects = new Dictionary<EEntityBinaryEffectType, BinaryEffectInstance>(new EEntityBinaryEffectTypeComparer());
		_removedBinaryItems = new List<EEntityBinaryEffectType>();
		_proxyCache = new List<EEntityBinaryEffectType>();
		_hitboxBoundfluidEffects = new Dictionary<EHitboxItem, Dictionary<EEntityFluidEffectType, IEntityFluidEffect>>(new EHitboxItemComparer());
	}

	public void Awake()
	{
		Builders = GetComponents<EntityStatsBuilder>();
		// Missing builders are only logged, and initialization still runs with no effects.
		if (Builders.Length + BuilderObjects.Length == 0)
		{
			Debug.LogError("No EntityStatsBuilders found on EntityStats " + name, this);
		}
		ReInitialize(true);
	}

	/// <summary>
	/// This is guaranteed to run both on client and server.
	/// </summary>
	protected override void NetworkStart()
	{
		// Awake has already built everything, so this call takes the reset path. Server and client
		// both drop reset-on-spawn effects and then resync proxies.
		ReInitialize(false);
		if (TickSelf)
		{
			if (GuaranteedLoadBalancing)
			{
				LoadBalancerGuaranteed.Instance.RegisterItem(this);
			}
			else
			{
				LoadBalancer.Instance.RegisterItem(this);
			}
		}
		else
		{
			// With TickSelf off, the entity is taken off the balancer chosen by
			// GuaranteedLoadBalancing.
			if (GuaranteedLoadBalancing)
			{
				LoadBalancerGuaranteed.Instance.DeRegisterItem(this);
			}
			else
			{
				LoadBalancer.Instance.DeRegisterItem(this);
			}
		}
	}

	public override void OnNetDestroy()
	{
		base.OnNetDestroy();
		// This must pick the same balancer as NetworkStart, so GuaranteedLoadBalancing must not
		// change after registration.
		if (GuaranteedLoadBalancing)
		{
			LoadBalancerGuaranteed.Instance.DeRegisterItem(this);
		}
		else
		{
			LoadBalancer.Instance.DeRegisterItem(this);
		}

	}

	public float SlowUpdate(float tickSizes)
	{
		Think(tickSizes);
		// The return value grows with the number of effects. For example, 12 fluid and 4 binary
		// effects give 1.0. _fluidEffectList must already exist, so ReInitialize has to run first.
		return (((float)_fluidEffectList.Count + _binaryEffects.Count) / 16.0f);
	}


	public void ReInitialize(bool isInstantiating = false)
	{
		// Think skips the fluid effects while metabolism is stopped, and StartMetabolism at the
		// end turns them back on.
		StopMetabolism();
		//build if not initialized
		if (!_initialized)
		{
			for (int i = 0; i < Builders.Length; i++)
			{
				Builders[i].Build(this);
			}
			for (int i = 0; i < BuilderObjects.Length; i++)
			{
				BuilderObjects[i].Build(this);
			}
			_initialized = true;
			// This list is filled only after every builder has run, so effects added by the
			// builders get ticked.
			_fluidEffectList = new List<IEntityFluidEffect>();
			
			//get fluid effects
			//NOTE: this makes the built-in fluid effects immutable
			//when a new fluid is dynamically added, we have to update this list.
			var iter = _fluidEffects.GetEnumerator();
			while (iter.MoveNext())
			{
				_fluidEffectList.Add(iter.Current.Value);
			}
		}
		else
		{
			//force remove any binary effect with reset on respawn bool
			if (uLink.Network.isServer)
			{
				// The owner is told to run the same reset on its side.
				RPC("RPCReInitializeClient", networkView.owner);
				var effects = _binaryEffects.GetEnumerator();
				while (effects.MoveNext())
				{
					var inst = effects.Current.Value;
					if (inst.EffectDefinition.GetResetOnSpawn())
					{
						// Remove is retried until it returns true, so it must eventually succeed
						// or this loop never ends.
						while (!inst.Remove()) { }
						_removedBinaryItems.Add(inst.Type);
					}
				}
			}
			else
			{
				// On the client, effects only leave the effect bar here. Remove is not called on
				// the instance.
				var effects = _binaryEffects.GetEnumerator();
				while (effects.MoveNext())
				{
					var inst = effects.Current.Value;
					if (inst.EffectDefinition.GetResetOnSpawn())
					{
						Singleton<BinaryEffectBar>.Instance.RemoveEffect(inst.Type);
						_removedBinaryItems.Add(inst.Type);
					}
				}
			}

			//clean after removal
			for (int i = 0; i < _removedBinaryItems.Count; i++)
			{
				_binaryEffects.Remove(_removedBinaryItems[i]);
			}
			// Because the list is cleared here, these removals are not listed in the next
			// WriteOwnerUpdate.
			_removedBinaryItems.Clear();

			_proxyCache.Clear();

			//reset all others
			foreach (var e in _fluidEffects)
			{
				e.Value.Reset(e.Value.ResetOnRespawn);
			}
		}

		//invalidate proxies after initialisation
		if (!isInstantiating)
		{
			InvalidateProxyBinaryEffects();
		}


		StartMetabolism();
	}

	[uLink.RPC]
	public void RPCReInitializeClient(uLink.NetworkMessageInfo info)
	{
		// On the server the call is ignored, because the server has already reset in NetworkStart.
		if (uLink.Network.isServer)
		{
			return;
		}

		ReInitialize(false);
	}

	/// <summary>
	/// One thinking cycle.
	/// </summary>
	protected void Think(float deltaTime)
	{
		if (_active)
		{
			for (int i = 0; i < _fluidEffectList.Count; i++)
			{
				_fluidEffectList[i].Think(deltaTime);
			}
			// True only on a server that does not own this entity. It is false on clients and on a
			// server that owns it.
			NeedsOwnerUpdate = !(
				(uLink.Network.isServer && networkView.isOwner)
				|| uLink.Network.isClient);
			NeedsProxyUpdate = (uLink.Network.isClient);
		}

		if (uLink.Network.isServer)
		{
			// Expiry is counted only on the server, and it runs even while metabolism is stopped.
			PurgeBinaryEffects(deltaTime);
		}
	}

	/// <summary>
	/// Serializes from the owner machine to the server the entities stats.
	/// </summary>
	public void WriteOwnerUpdate(uLink.BitStream stream, bool force = false)
	{
		var iter = _fluidEffects.GetEnumerator();
		int count = 0;

		// The stream has three sections: fluid effects, binary effects and removed types. Each
		// section starts with a one-byte count, so it must hold 255 entries or fewer. The readers
		// below expect the same order.
		if (force)
		{
			count = _fluidEffects.Count;
		}
		else
		{
			while (iter.MoveNext())
			{
				if (iter.Current.Value.NeedsOwnerUpdate())
				{
					count++;
				}
			}
		}

		iter = _fluidEffects.GetEnumerator();

		stream.WriteByte((byte) count);
		
		while (iter.MoveNext())
		{
			// This must use the same test as the counting pass, or the count and the entries
			// written will disagree.
			if (iter.Current.Value.NeedsOwnerUpdate() || force)
			{
				stream.WriteByte((byte)iter.Current.Key);
				iter.Current.Value.WriteToOwnerStream(stream);
			}
		}

		var iter2 = _binaryEffects.GetEnumerator();

		count = 0;

		if (force)
		{
			count = _binaryEffects.Count;
		}
		else
		{
			while (iter2.MoveNext())
			{
				if (iter2.Current.Value.NeedsOwnerUpdate)
				{
					count ++;
				}
			}
		}

		stream.WriteByte((byte)count);

		iter2 = _binaryEffects.GetEnumerator();
		while (iter2.MoveNext())
		{
			if (iter2.Current.Value.NeedsOwnerUpdate || force)
			{
				var inst = iter2.Current.Value;
				stream.WriteByte((byte)iter2.Current.Key);
				stream.WriteByte((byte)iter2.Current.Value.EffectDefinition.GetBinaryEffectCategory());
				inst.EffectDefinition.WriteToOwnerStream(stream);
				stream.WriteSingle(inst.ExpireTime);

				//value is class so we need to do updates manually
				iter2.Current.Value.NeedsOwnerUpdate = false;
			}
		}

		// Removed types are sent once and then dropped from the list.
		stream.WriteByte((byte)_removedBinaryItems.Count);
		for (int i = 0; i < _removedBinaryItems.Count; i++)
		{
			stream.WriteByte((byte) _removedBinaryItems[i]);
		}
		_removedBinaryItems.Clear();

		NeedsOwnerUpdate = false;
	}

	/// <summary>
	/// Called when a server received an update from an owner machine.
	/// If it is a client he will receive a update from the server.
	/// </summary>
	public void ReadOwnerUpdate(uLink.BitStream stream)
	{
		//it's impossible to change condition here since the network needs to know the amount of elements to read => the loop has to remain constant
		//we remove anything that exceeds the condition serverside
		byte count = stream.ReadByte();

		for (int i = 0; i < count; i++)
		{
			EEntityFluidEffectType eid = (EEntityFluidEffectType)stream.ReadByte();
			IEntityFluidEffect fx;
			if (_fluidEffects.TryGetValue(eid, out fx))
			{
				fx.ReadFromOwnerStream(stream);
			}
			else
			{
				// An unknown type stops the read, and the rest of the stream is left unread.
				throw new Exception("Didnt find fluid effect: " + eid);
			}
		}

		count = stream.ReadByte();

		for (int i = 0; i < count; i++)
		{
			EEntityBinaryEffectType eid = (EEntityBinaryEffectType)stream.ReadByte();
			EBinaryEffectCategory category = (EBinaryEffectCategory) stream.ReadByte();
			BinaryEffectInstance inst;

			if (_binaryEffects.TryGetValue(eid, out inst))
			{
				// An existing instance is updated in place. A new one gets empty-string
				// definitions that are filled from the stream.
				inst.EffectDefinition.ReadFromOwnerStream(stream);
				float expireTime = stream.ReadSingle();
				inst.ExpireTime = expireTime;
					
			}
			else
			{
				IEntityBinaryEffect effect;

				// Any category other than Applied becomes Symptomatic here.
				if (category == EBinaryEffectCategory.Applied)
				{
					effect = new AppliedEntityBinaryEffect("", "");
				}
				else
				{
					effect = new SymptomaticEntityBinaryEffect("", "");
				}
				
				effect.ReadFromOwnerStream(stream);
				float expireTime = stream.ReadSingle();
				inst = new BinaryEffectInstance(eid, this, effect) { ExpireTime = expireTime};
				_binaryEffects[eid] = inst;


				// The "+" alert is shown only for effects that were not present before.
				string key = string.Format("EntityStats/BinaryEffects/{0}", eid);
				//only show alert on client
				Singleton<AlertManager>.Instance.GenericTextClient(string.Format("+{0}", LocalizationUtilities.TryTranslation(key)));
			}

			Singleton<BinaryEffectBar>.Instance.AddEffect(inst);
			EffectManagerPlayerOwner.Invalidate();
		}

		count = stream.ReadByte();

		for (int i = 0; i < count; i++)
		{
			EEntityBinaryEffectType eid = (EEntityBinaryEffectType) stream.ReadByte();
			// The removal alert is shown even if the type was not present.
			Singleton<BinaryEffectBar>.Instance.RemoveEffect(eid);
			_binaryEffects.Remove(eid);
			EffectManagerPlayerOwner.Invalidate();

			string key = string.Format("EntityStats/BinaryEffects/{0}", eid);
			//only show alert on client
			Singleton<AlertManager>.Instance.GenericTextClient(string.Format("-{0}", LocalizationUtilities.TryTranslation(key)));
		}
	}

	public void ReadSaveDataServer(uLink.BitStream stream)
	{
		//it's impossible to change condition here since the network needs to know the amount of elements to read => the loop has to remain constant
		//we remove anything that exceeds the condition serverside
		byte count = stream.ReadByte();

		for (int i = 0; i < count; i++)
		{
			EEntityFluidEffectType eid = (EEntityFluidEffectType)stream.ReadByte();
			IEntityFluidEffect fx;
			if (_fluidEffects.TryGetValue(eid, out fx))
			{
				fx.ReadFromOwnerStream(stream);
			}
			else
			{
				throw new Exception("Didnt find fluid effect: " + eid);
			}
		}

		count = stream.ReadByte();

		for (int i = 0; i < count; i++)
		{
			EEntityBinaryEffectType eid = (EEntityBinaryEffectType)stream.ReadByte();
			EBinaryEffectCategory category = (EBinaryEffectCategory)stream.ReadByte();
			BinaryEffectInstance inst;

			if (_binaryEffects.TryGetValue(eid, out inst))
			{
				inst.EffectDefinition.ReadFromOwnerStream(stream);
				float expireTime = stream.ReadSingle();
				inst.ExpireTime = expireTime;

			}
			else
			{
				IEntityBinaryEffect effect;

				// Here any category other than Symptomatic becomes Applied. New instances are
				// stored without calling Apply.
				if (category == EBinaryEffectCategory.Symptomatic)
				{
					effect = new SymptomaticEntityBinaryEffect("", "");
				}
				else
				{
					effect = new AppliedEntityBinaryEffect("", "");
				}

				effect.ReadFromOwnerStream(stream);
				float expireTime = stream.ReadSingle();
				inst = new BinaryEffectInstance(eid, this, effect);
				inst.ExpireTime = expireTime;
				_binaryEffects[eid] = inst;
			}
		}

		count = stream.ReadByte();

		for (int i = 0; i < count; i++)
		{
			EEntityBinaryEffectType eid = (EEntityBinaryEffectType)stream.ReadByte();

			string key = string.Format("EntityStats/BinaryEffects/{0}", eid);
			//only show alert on client
			Singleton<AlertManager>.Instance.GenericTextClient(string.Format("-{0}", LocalizationUtilities.TryTranslation(key)));

			_binaryEffects.Remove(eid);
		}
	}

	private void UpdateProxy()
	{
	}

	public void HandleEvent(EntityEventData newEvent, EntityEffectSourceData sourceData = null)
	{
		if (sourceData == null)
			sourceData = EntityEffectSourceData.None;

		// Every binary effect sees each event before it is dispatched.
		var iter = _binaryEffects.GetEnumerator();
		while (iter.MoveNext())
		{
			iter.Current.Value.EffectDefinition.HandleEvent(newEvent);
		}

		if (newEvent.EventType == EEntityEventType.ApplyEntityEffect)
		{
			// Apply and remove events are handled here and are not passed to OnEventPublished.
			var effect = newEvent.Data as IEntityEffect;
			if (effect != null)
			{
				//can be called multiple times to apply again.
				effect.Apply(this, sourceData, EHitboxItem.None, 1.0f);
			}
		}
		else if (newEvent.EventType == EEntityEventType.RemoveEntityEffect)
		{
			var effect = newEvent.Data as IEntityEffect;
			if (effect != null)
			{
				effect.Remove(this, sourceData, EHitboxItem.None);
			}
		}
		else
		{
			if (OnEventPublished != null)
			{
				// An exception from a subscriber is logged and not rethrown, so the caller still
				// completes.
				try
				{
					OnEventPublished(newEvent, sourceData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}

	#region Public Interfaces
	
	/// <summary>
	/// Returns all modifiers (like maxHealth, healthregen, maxCarryCapacity) of this EntityStat.
	/// </summary>
	public Dictionary<EEntityFluidEffectType, IEntityFluidEffect> GetFluidEffects()
	{
		// Returns the live dictionary. Types added through it are not ticked, because
		// _fluidEffectList is not updated.
		return _fluidEffects;
	}

	/// <summary>
	/// Returns all binary effects (immobolilized, poisoned) of this EntityStat.
	/// </summary>
	public Dictionary<EEntityBinaryEffectType, BinaryEffectInstance> GetBinaryEffects()
	{
		// Returns the live dictionary. Changes made through it skip _proxyCache and the proxy
		// resync.
		return _binaryEffects;
	}

	/// <summary>
	/// Registers a new fluid effect to a entity stat.
	/// </summary>
	public void AddFluidEffect(EEntityFluidEffectType type, IEntityFluidEffect effect)
	{
		// After the first ReInitialize, a newly added type is stored here but Think does not tick
		// it.
		effect.OnEventPublished += HandleEvent;
		effect.SetType(type);

		if (_fluidEffects.ContainsKey(type))
		{
			Debug.LogWarning("Overrode existing effect in stats " + name, this);
		}
		_fluidEffects[type] = effect;
	}

	/// <summary>
	/// Registers a new fluid effect to a binded hitbox. This is useful to get the damage absorbtion per hitbox.
	/// </summary>
	public void AddFluidEffectHitboxBound(EEntityFluidEffectType type, IEntityFluidEffect effect, EHitboxItem hitBox, EEntityFluidEffectType baseType)
	{
		effect.OnEventPublished += HandleEvent;
		// The effect is stored under its own type and, for this hitbox, under baseType. A lookup
		// of baseType on the hitbox therefore returns it.
		_fluidEffects[type] = effect;
		
		effect.SetType(type);
		if (effect.FriendlyName == null)
		{
			effect.FriendlyName = type.ToString();
		}

		Dictionary<EEntityFluidEffectType, IEntityFluidEffect> dict;
		if (!_hitboxBoundfluidEffects.TryGetValue(hitBox, out dict))
		{
			dict = new Dictionary<EEntityFluidEffectType, IEntityFluidEffect>();
			_hitboxBoundfluidEffects[hitBox] = dict;
		}

		dict[baseType] = effect;	
	}

	/// <summary>
	/// Adds a new binary effect to a entity stats. This will be naturally purged over time.
	/// </summary>
	public void AddBinaryEffect(EEntityBinaryEffectType type, IEntityBinaryEffect effect)
	{
		BinaryEffectInstance inst;
		if (_binaryEffects.TryGetValue(type, out inst))
		{
			// Stacking keeps the same set of types, so no proxy resync is needed.
			inst.Stack(effect);
		}
		else
		{
			inst = new BinaryEffectInstance(type, this, effect);
			_binaryEffects[type] = inst;
			inst.Apply();
			_proxyCache.Add(type);

			InvalidateProxyBinaryEffects();
		}
	}

	private void PurgeBinaryEffects(float delta)
	{
		var iter = _binaryEffects.GetEnumerator();

		while (iter.MoveNext())
		{
			var effect = iter.Current;
			var inst = effect.Value;
			// An ExpireTime of zero or below means the effect never expires. For example, 0.5
			// minus a delta of 1 gives -0.5 and the effect is removed.
			if (inst.ExpireTime > 0)
			{
				inst.ExpireTime -= delta;

				if (inst.ExpireTime <= 0)
				{	
					//removed
					string key = string.Format("EntityStats/BinaryEffects/{0}", effect.Key);
					Singleton<AlertManager>.Instance.GenericTextClient(string.Format("-{0}", LocalizationUtilities.TryTranslation(key)));
					// Set to -1 so it is never counted down again. If Remove fails, the effect
					// stays with no expiry.
					inst.ExpireTime = -1;
					TryRemoveBinaryEffect(effect.Key);
				}
			}
		}

		for (int i = 0; i < _removedBinaryItems.Count; i++)
		{
			var item = _removedBinaryItems[i];
			_binaryEffects.Remove(item);
			_proxyCache.Remove(item);
		}

		if (_removedBinaryItems.Count > 0)
		{
			InvalidateProxyBinaryEffects();
		}

		// When SelfClearBinaryEffects is false, the list stays for WriteOwnerUpdate to send and
		// clear.
		if (SelfClearBinaryEffects && _removedBinaryItems.Count > 0)
		{
			_removedBinaryItems.Clear();
		}
	}

	public void RemoveBinaryEffect(EEntityBinaryEffectType effectType)
	{
		if (TryRemoveBinaryEffect(effectType))
		{
			_binaryEffects.Remove(effectType);
			_proxyCache.Remove(effectType);
			InvalidateProxyBinaryEffects();
		}
	}

	private void InvalidateProxyBinaryEffects()
	{
		// Does nothing unless SyncProxyBinaryEffects is set.
		if (!SyncProxyBinaryEffects)
			return;

		var s = Singleton<HNetworkManager>.Instance.BitStreamPool.GetStream();
		s.Stream.WriteInt32(_proxyCache.Count);
		for (int i = 0; i < _proxyCache.Count; i++)
		{
			s.Stream.WriteInt32((int)_proxyCache[i]);
		}

		// The old buffered call is dropped first, so late joiners receive only the latest list.
		// Each type is sent as an int32 after an int32 count.
		this.RemoveRPCsByName("RPCSyncProxyBinaryEffects");
		this.RPCS("RPCSyncProxyBinaryEffects", uLink.RPCMode.OthersExceptOwnerBuffered, true, s);
	}
	
	/// <summary>
	/// The type is only queued in _removedBinaryItems. The caller must remove it from the
	/// dictionary outside any enumeration.
	/// </summary>
	private bool TryRemoveBinaryEffect(EEntityBinaryEffectType effectType)
	{
		BinaryEffectInstance inst;
		if (_binaryEffects.TryGetValue(effectType, out inst))
		{
			if (inst.Remove())
			{
				_removedBinaryItems.Add(effectType);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns a fluid effect by type. If the entity doesn't carry the effect, a null reference is returned.
	/// </summary>
	public IEntityFluidEffect GetFluidEffect(EEntityFluidEffectType effectType)
	{
		IEntityFluidEffect effect;
		_fluidEffects.TryGetValue(effectType, out effect);
		return effect;
	}

	/// <summary>
	/// Returns a fluid effect of type and hitbox. If the entity doesn't carry the effect, a null reference is returned.
	/// If the hitbox doesn't carry a custom effect, we return the base modifier.
	/// </summary>
	public IEntityFluidEffect GetFluidEffectForHitbox(EEntityFluidEffectType effectType, EHitboxItem hitbox)
	{
		Dictionary<EEntityFluidEffectType, IEntityFluidEffect> dict;
		// As a side effect, an unknown hitbox gets an empty dictionary.
		if (!_hitboxBoundfluidEffects.TryGetValue(hitbox, out dict))
		{
			dict = new Dictionary<EEntityFluidEffectType, IEntityFluidEffect>();
			_hitboxBoundfluidEffects[hitbox] = dict;
		}

		//try get if there is a hitbox based effect
		IEntityFluidEffect effect;
		if (dict.TryGetValue(effectType, out effect))
		{
			return effect;
		}
		
		//just try use the base effects
		_fluidEffects.TryGetValue(effectType, out effect);
		return effect;
	}


	/// <summary>
	/// Returns a binary effect by type. If the entity doesn't carry the effect, a null reference is returned.
	/// </summary>
	public BinaryEffectInstance GetBinaryEffect(EEntityBinaryEffectType binaryEffectType)
	{
		BinaryEffectInstance effect;
		_binaryEffects.TryGetValue(binaryEffectType, out effect);
		return effect;
	}


	public void StopMetabolism()
	{
		_active = false;
	}

	public void StartMetabolism()
	{
		_active = true;
	}

	public float GetThinksPerSecond()
	{
		// For example, TickRate 1 and ThinkCoefficient 0.5 give 0.5.
		return TickRate * ThinkCoefficient;
	}

	public HurtMonoBehavior GetBehavior()
	{
		return this;
	}

	public EEntityFluidEffectType ResolveType(EEntityFluidEffectType type)
	{
		var fluidEffect = GetFluidEffect(type);

		if (fluidEffect == null)
		{
			return type;
		}

		if (fluidEffect is StandardEntityFluidEffect)
		{
			return type;
		}

		// Proxies are followed recursively, so a chain of proxies must not loop back on itself.
		if (fluidEffect is EntityFluidEffectProxy)
		{
			var newType = fluidEffect.ResolveTargetType();
			return ResolveType(newType);
		}

		Debug.LogError("Type was not resolved!");
		return type;
	}

	#endregion

	public bool HasBinaryEffect(EEntityBinaryEffectType type)
	{
		return _binaryEffects.ContainsKey(type);
	}

	private bool _active = false;
}
