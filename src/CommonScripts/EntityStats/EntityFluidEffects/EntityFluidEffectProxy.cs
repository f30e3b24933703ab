/*
 * Acts as a fluid effect that holds no value of its own. AddValue runs an amount through the
 * proxy's impact multipliers and offsets, then publishes an ApplyEntityEffect event whose payload
 * is an EntityEffectFluid aimed at the proxy target type, so a subscriber can apply it there.
 * RaiseEventOnImpact adds a second event that carries the final amount. Multipliers and offsets
 * are keyed by source, so adding under an existing key replaces the earlier entry. Many other
 * interface members throw NotImplementedException, so continuous, equilibrium and set-value
 * modifiers fail on a proxy.
 */
using System;
using System.Collections.Generic;
using uLink;

public class EntityFluidEffectProxy : IEventPublisher, IEntityFluidEffect
{
	private readonly Dictionary<object, FluidEffectImpactMultiplier> _impactMultipliers;

	private readonly Dictionary<object, float> _impactOffsets;

	private readonly EEntityFluidEffectType _proxyTarget;

	/// <summary>
	/// Built once and reused: each AddValue overwrites the applier's amount, so a subscriber that
	/// keeps the payload later sees the most recent amount.
	/// </summary>
	private readonly EntityEventData _eventData;

	private readonly EntityEffectFluid _applier;

	/// <summary>
	/// Null until RaiseEventOnImpact is called; while it is null, no second event is sent.
	/// </summary>
	private EntityEventData _eventDataOnChange;

	/// <summary>
	/// Set only through SetType. GetEffectType reports it and it is stamped on source data; it is
	/// separate from the proxy target.
	/// </summary>
	private EEntityFluidEffectType _type;

	public EntityFluidEffectProxy(EEntityFluidEffectType proxyTarget, bool applyProxyWithMods = true)
	{
		_impactMultipliers = new Dictionary<object, FluidEffectImpactMultiplier>();
		_impactOffsets = new Dictionary<object, float>();
		_proxyTarget = proxyTarget;
		_eventData = new EntityEventData
		{
			EventType = EEntityEventType.ApplyEntityEffect
		};
		// With AddValueWithMods, the forwarded amount reaches the target's AddValue with the
		// target's own multipliers and offsets turned on as well.
		_applier = new EntityEffectFluid(_proxyTarget, applyProxyWithMods ? EEntityEffectFluidModifierType.AddValueWithMods : EEntityEffectFluidModifierType.AddValuePure, 0f);
		_eventData.Data = _applier;
		_eventDataOnChange = null;
	}

	public event EventPublished OnEventPublished;

	public string FriendlyName { get; set; }

	public void Think(float deltaTime)
	{
	}

	public EntityFluidEffectProxy RaiseEventOnImpact(EEntityEventType eventType)
	{
		_eventDataOnChange = new EntityEventData
		{
			EventType = eventType
		};
		return this;
	}

	/// <summary>
	/// Works in two passes. Non-compounding multipliers are summed against the original value and
	/// added once; then each compounding multiplier scales the running value. Value 10 with
	/// non-compounding 0.5 and 0.2 gives 17, then a compounding 0.1 gives 18.7.
	/// </summary>
	private void ApplyImpactMultipliers(ref float value)
	{
		float num = 0f;
		Dictionary<object, FluidEffectImpactMultiplier>.Enumerator enumerator = _impactMultipliers.GetEnumerator();
		while (enumerator.MoveNext())
		{
			FluidEffectImpactMultiplier value2 = enumerator.Current.Value;
			// An entry flagged off for a sign skips values of that sign, and zero passes both
			// checks. The second pass checks the sign of the value as already changed.
			if ((!value2.ApplyNegative && value < 0f) || (!value2.ApplyPositive && value > 0f))
			{
				continue;
			}
			if (!value2.Compounding)
			{
				num += value * value2.Value;
			}
		}
		value += num;
		enumerator = _impactMultipliers.GetEnumerator();
		while (enumerator.MoveNext())
		{
			FluidEffectImpactMultiplier value3 = enumerator.Current.Value;
			if ((!value3.ApplyNegative && value < 0f) || (!value3.ApplyPositive && value > 0f))
			{
				continue;
			}
			if (value3.Compounding)
			{
				value += value * value3.Value;
			}
		}
	}

	public float AddValue(float relativeValue, EntityEffectSourceData sourceData, bool applyImpactMultipliers = false, bool applyImpactOffsets = false)
	{
		// Multipliers run before offsets; the result is what gets forwarded and returned.
		if (applyImpactMultipliers)
		{
			ApplyImpactMultipliers(ref relativeValue);
		}
		if (applyImpactOffsets)
		{
			ApplyImpactOffsets(ref relativeValue);
		}
		_applier.SetAmount(relativeValue);
		PublishEvent(_eventData, sourceData);
		if (_eventDataOnChange != null)
		{
			// The change event carries the final amount both in its payload and in the source
			// data.
			if (sourceData != null)
			{
				sourceData.Value = relativeValue;
			}
			_eventDataOnChange.Data = relativeValue;
			PublishEvent(_eventDataOnChange, sourceData);
		}
		return relativeValue;
	}

	protected void ApplyImpactOffsets(ref float value)
	{
		Dictionary<object, float>.Enumerator enumerator = _impactOffsets.GetEnumerator();
		while (enumerator.MoveNext())
		{
			float current = enumerator.Current.Value;
			// Offsets only pull toward zero and never cross it: 5 with -8 gives 0, and -4 with +3
			// gives -1. An offset with the same sign as the value is ignored.
			if (value > 0f && current < 0f)
			{
				value = Math.Max(value + current, 0f);
			}
			else if (value < 0f && current > 0f)
			{
				value = Math.Min(value + current, 0f);
			}
		}
	}

	private void PublishEvent(EntityEventData entityEventData, EntityEffectSourceData sourceData)
	{
		// With no subscribers, nothing is published and LastEffectSource is left unchanged.
		if (this.OnEventPublished != null)
		{
			if (sourceData != null)
			{
				sourceData.LastEffectSource = _type;
			}
			this.OnEventPublished(entityEventData, sourceData);
		}
	}

	public EntityFluidEffectProxy SetImpactDefaultOffset(float amount)
	{
		// Keyed by the proxy itself, so calling this again replaces the default offset.
		AddImpactOffset(this, amount);
		return this;
	}

	private void Invalidate()
	{
	}

	public EEntityFluidEffectType ResolveTargetType()
	{
		return _proxyTarget;
	}

	public void AddImpactMultiplier(object sourceKey, float multiplier, bool compounding = false, bool applyNegative = true, bool applyPosite = true, float min = float.MinValue, float max = float.MaxValue)
	{
		Invalidate();
		// Assigning by key replaces an earlier entry from the same source.
		_impactMultipliers[sourceKey] = new FluidEffectImpactMultiplier
		{
			ApplyNegative = applyNegative,
			ApplyPositive = applyPosite,
			Compounding = compounding,
			Value = multiplier
		};
	}

	public bool RemoveImpactMultiplier(object sourceKey)
	{
		Invalidate();
		return _impactMultipliers.Remove(sourceKey);
	}

	public void AddImpactOffset(object sourceKey, float offsetPerSecond)
	{
		Invalidate();
		_impactOffsets[sourceKey] = offsetPerSecond;
	}

	public bool RemoveImpactOffset(object sourceKey)
	{
		Invalidate();
		return _impactOffsets.Remove(sourceKey);
	}

	public void AddContinuousEffect(object sourceKey, float amountPerSecond)
	{
		throw new NotImplementedException();
	}

	public bool RemoveContinuousEffect(object sourceKey)
	{
		throw new NotImplementedException();
	}

	public void AddEqualibrium(object sourceKey, float targetValue, float halfRate)
	{
		throw new NotImplementedException();
	}

	public bool RemoveEqualibrium(object sourceKey)
	{
		throw new NotImplementedException();
	}

	public float GetValue()
	{
		throw new NotImplementedException();
	}

	public void PushValue()
	{
		throw new NotImplementedException();
	}

	public void PopValue()
	{
		throw new NotImplementedException();
	}

	public void SetValue(float absoluteValue, EntityEffectSourceData sourceData)
	{
		throw new NotImplementedException();
	}

	public void SetVelocity(float absoluteValue)
	{
		throw new NotImplementedException();
	}

	public float GetVelocity()
	{
		throw new NotImplementedException();
	}

	public float GetTimeToRange(float maxValue, float minValue)
	{
		return 999f;
	}

	public bool NeedsOwnerUpdate()
	{
		return false;
	}

	public void Reset(bool resetValue)
	{
	}

	public float GetPercentFull()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// No state is written or read, so a proxy sends nothing to the owner stream.
	/// </summary>
	public void WriteToOwnerStream(BitStream stream)
	{
	}

	public void ReadFromOwnerStream(BitStream stream)
	{
	}

	public float GetDefaultVelocity()
	{
		throw new NotImplementedException();
	}

	public EEntityFluidEffectType GetEffectType()
	{
		return _type;
	}

	public float GetMinValue()
	{
		throw new NotImplementedException();
	}

	public float GetRealVelocity()
	{
		return 0f;
	}

	public void SetType(EEntityFluidEffectType type)
	{
		_type = type;
	}

	public bool ResetOnRespawn
	{
		get
		{
			return true;
		}
	}

	public float GetMaxValue()
	{
		return 9999f;
	}
}
