/*
 * While powered, applies a set of entity effects on the server to each entity within Range,
 * weighting each by a curve of squared distance. The effects are removed again from entities that
 * are no longer in range. Two sets swap roles each tick: after the swap, _lastAffected holds the
 * previous tick's entities, anyone still in range is taken out of it, and whatever remains gets
 * its effects removed. The effects come from the IEffectZoneBuilder components found in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DistanceFalloffEffectorZone : SlowUpdater
{
	public float Range;
	public AnimationCurve FalloffCurve;
	public HashSet<EntityStats> _currentlyAffected;
	public HashSet<EntityStats> _lastAffected;
	
	private Transform _transform;
	public IEntityEffect[] Effects;
	private EntityEffectSourceData _sourceData;

	public bool IsPowered;

	private float _rangeSquared;
	public Vector3 EffectLocationOffset = Vector3.zero;

	public DistanceFalloffEffectorZone()
	{
		_currentlyAffected = new HashSet<EntityStats>();
		_lastAffected = new HashSet<EntityStats>();
	}

	public void Awake()
	{
		// Computed once here, so changing Range after Awake does not move the squared bound used
		// in SlowUpdate.
		_rangeSquared = Range * Range;
		_transform = transform;
		var comps = this.GetComponentsByInterface<IEffectZoneBuilder>();
		Effects = new IEntityEffect[comps.Length];
		for (int i = 0; i < comps.Length; i++)
		{
			IEffectZoneBuilder builder = (IEffectZoneBuilder)comps[i];
			Effects[i] = builder.GetEffect();
		}
		
		_sourceData = new EntityEffectSourceData
		{
			EntitySource = base.gameObject,
			HasLocation = true,
			Location = _transform.position,
			Normal = Vector3.up,
			Value = 1f,
			Velocity = Vector3.up
		};
	}

	public void SetPowered(bool powered)
	{
		this.IsPowered = powered;
	}

	public override float SlowUpdate(float tickSizes)
	{
		if (!uLink.Network.isServer) return 0f;

		// Grows by 0.05 per entity affected or released; for example, three entities in range give
		// 0.01 + 3 × 0.05 = 0.16.
		var tickrateadjust = .01f;
		SwapBuffers();
		_currentlyAffected.Clear();

		if (IsPowered)
		{
			var neighbours = EntityTracker.Instance.GetNearestNeighboursUnsorted(_transform.position, Range);
			for (int i = 0; i < neighbours.Count; i++)
			{
				var stats = neighbours[i].GetEntityStats();
				if (stats == null) continue;
				var distanceSquared = Vector3.SqrMagnitude(stats.transform.position - _transform.position);
				if (distanceSquared < _rangeSquared)
				{
					_lastAffected.Remove(stats);
					tickrateadjust += .05f;
					// The curve is fed the squared ratio, so an entity at half range evaluates the
					// curve at 0.25, not 0.5.
					var weight = FalloffCurve.Evaluate(distanceSquared / _rangeSquared);
					ApplyAll(stats, weight);
					_currentlyAffected.Add(stats);
				}
			}
		}

		// Nothing was affected this tick or last, so no removal pass is needed.
		if (_currentlyAffected.Count == 0  && _lastAffected.Count == 0)
			return tickrateadjust;
		
		var iter = _lastAffected.GetEnumerator();
		while (iter.MoveNext())
		{
			EntityStats entityStats = iter.Current;
			if (entityStats != null)
			{
				RemoveAll(entityStats);
				tickrateadjust += .05f;
			}
		}
		return tickrateadjust;
	}

	private void ApplyAll(EntityStats stats, float weight)
	{
		for (int i = 0; i < Effects.Length; i++)
		{
			Effects[i].Apply(stats, _sourceData, EHitboxItem.None, weight);
		}
	}

	private void RemoveAll(EntityStats stats)
	{
		for (int i = 0; i < Effects.Length; i++)
		{
			Effects[i].Remove(stats, _sourceData, EHitboxItem.None);
		}
	}

	private void SwapBuffers()
	{
		var t = _currentlyAffected;
		_currentlyAffected = _lastAffected;
		_lastAffected = t;
	}
	
	public override void OnNetDestroy()
	{
		// Releases the entities affected on the latest tick before both sets are emptied.
		var iter = _currentlyAffected.GetEnumerator();
		while (iter.MoveNext())
		{
			EntityStats entityStats = iter.Current;
			if (entityStats != null)
			{
				RemoveAll(entityStats);
			}
		}
		_currentlyAffected.Clear();
		_lastAffected.Clear();
		base.OnNetDestroy();
	}
}
