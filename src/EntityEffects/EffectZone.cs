/*
 * Applies effects to entities that are inside a trigger volume, on the server only. Awake builds
 * one effect per IEffectZoneBuilder found on this object. Trigger enter and exit resolve an
 * EntityStats either directly or through EntityStatsTriggerProxy, and keep a per-entity overlap
 * count. Effects are applied on the first overlap and removed on the last. CleanUp removes the
 * effects from every tracked entity when the zone is disabled or destroyed.
 */
using Assets.Scripts.Utility;
using System.Collections.Generic;
using UnityEngine;
using uLink;

public class EffectZone : HurtMonoBehavior
{
	public bool RunOnClient = true;
	/// <summary>
	/// Passed as the weight argument each time an effect is applied.
	/// </summary>
	public float Weight = 1;

	private IEntityEffect[] _effects;

	/// <summary>
	/// Counts overlapping colliders per entity, so an entity with several colliders gets the
	/// effects once.
	/// </summary>
	private readonly Dictionary<EntityStats, int> _activeStatsSet;
	/// <summary>
	/// Tracked entities kept as a list for CleanUp to walk.
	/// </summary>
	private readonly List<EntityStats> _statsPure;

	public EffectZone()
	{
		_activeStatsSet = new Dictionary<EntityStats, int>();
		_statsPure = new List<EntityStats>();
	}
	
	public void Awake()
	{
		// Each builder on this object contributes exactly one effect, in the order the components
		// are returned.
		var builders = GameObjectExtensions.GetComponentsByInterface<IEffectZoneBuilder>(this);
		_effects = new IEntityEffect[builders.Length];
		for(int i = 0; i< builders.Length; i++)
		{
			var builder = (IEffectZoneBuilder)(object)builders[i];
			_effects[i] = builder.GetEffect();
		}
	}

	/// <summary>
	/// Clears tracking without removing effects, giving a network-instantiated zone empty state.
	/// </summary>
	public void OnNetInstantiate()
	{
		_activeStatsSet.Clear();
		_statsPure.Clear();
	}

	public void OnTriggerEnter(Collider other)
	{
		if(!uLink.Network.isServer)
		{
			return;
		}

		// An EntityStats on the collider takes precedence; the proxy is only checked when none is
		// present.
		var stats = other.gameObject.GetComponent<EntityStats>();
		if (stats != null)
		{
			AddStats(stats);
			return;
		}

		var proxy = other.gameObject.GetComponent<EntityStatsTriggerProxy>();
		if(proxy != null)
		{
			AddStats(proxy.Stats);
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if (!uLink.Network.isServer)
		{
			return;
		}

		var stats = other.gameObject.GetComponent<EntityStats>();
		if (stats != null)
		{
			RemoveStats(stats);
			return;
		}

		var proxy = other.gameObject.GetComponent<EntityStatsTriggerProxy>();
		if (proxy != null)
		{
			RemoveStats(proxy.Stats);
		}
	}

	/// <summary>
	/// Reference count per entity. Example: two colliders entering give a count of 2, with effects
	/// applied only on the first.
	/// </summary>
	public void AddStats(EntityStats stats)
	{
		int value;
		if(_activeStatsSet.TryGetValue(stats, out value))
		{
			// if we have it, track amount
			_activeStatsSet[stats] = value + 1;
		}
		else
		{
			// if we dont have it, then apply
			_activeStatsSet[stats] = 1;
			for (int i = 0; i < _effects.Length; i++)
			{
				_effects[i].Apply(stats, EHitboxItem.None, Weight);
			}

			_statsPure.Add(stats);
		}
	}

	/// <summary>
	/// Entities that were never added are ignored. Effects are removed only when the count drops
	/// from 1 to 0.
	/// </summary>
	public void RemoveStats(EntityStats stats)
	{
		int value;
		if (_activeStatsSet.TryGetValue(stats, out value))
		{
			// tracking amount, then remove 1
			value--;

			// if we have zero left, then remove effect
			if (value == 0)
			{
				_activeStatsSet.Remove(stats);
				_statsPure.Remove(stats);
				for (int i = 0; i < _effects.Length; i++)
				{
					_effects[i].Remove(stats, EHitboxItem.None);
				}
			}
			else
			{
				// if it was greater than 1, then just update the count
				_activeStatsSet[stats] = value;
			}
		}
	}

	private void OnDisable()
	{
		CleanUp();
	}

	public void OnNetDestroy()
	{
		CleanUp();
	}

	/// <summary>
	/// Reached from OnDisable, OnNetDestroy and OnDestroy. Later calls find empty collections and
	/// do nothing. Clients skip this entirely.
	/// </summary>
	private void CleanUp()
	{
		if (uLink.Network.isServer)
		{
			for(int j = 0; j < _statsPure.Count; j++)
			{
				var stat = _statsPure[j];

				// Skips entries whose entity has since been destroyed, using Unity's null
				// comparison.
				if(stat != null)
				{
					for (int i = 0; i < _effects.Length; i++)
					{
						_effects[i].Remove(stat, EHitboxItem.None);
					}
				}
			}

			_activeStatsSet.Clear();
			_statsPure.Clear();
		}
	}

	public void OnDestroy()
	{
		CleanUp();
	}
}//EffectZone
