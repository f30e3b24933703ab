/*
 * Turns a measured fluid value into an apply or remove event for a single entity effect. The
 * constructor builds one EntityEffectFluid and wraps it in one cached event and group.
 * GetUpdatedEvent changes those cached objects in place for each value, so no new objects are
 * allocated per update. It recomputes the effect amount from the supplied calculator, and for
 * Equalibrium effects it also sets a target amount.
 */
using System;
using UnityEngine;

public class FluidDerivativeTriggerDefinition
{
    private readonly System.Func<float, float> _valueToApplyCalculator;
    private readonly EntityEffectFluid _entityEffect;
    private readonly EntityEventGroup _groupContainer;
    private readonly EntityEventData _cachedEvent;
    public float EqualibriumTarget;
    private readonly bool UseEqualibriumTarget;
    public bool IsActive;
    public float MinValue = float.MinValue;
    public float MaxValue = float.MaxValue;

    /// <summary>
    /// The effect starts with both amounts at 0. The amounts are filled in only when
    /// GetUpdatedEvent runs.
    /// </summary>
    public FluidDerivativeTriggerDefinition(EEntityFluidEffectType type, EEntityEffectFluidModifierType modifierType, Func<float, float> calculator, float equalibriumTarget = -1f, bool applyPositive = true, bool applyNegative = true, float minValue = float.MinValue, float maxValue = float.MaxValue)
    {
        _entityEffect = new EntityEffectFluid(type, modifierType, 0, 0, false, applyPositive, applyNegative, minValue, maxValue);

        _valueToApplyCalculator = calculator;

        _cachedEvent = new EntityEventData() { EventType = EEntityEventType.ApplyEntityEffect, Data = _entityEffect };
        EqualibriumTarget = equalibriumTarget;
        // -1 is the marker for "no fixed target". Any other value makes Equalibrium effects use
        // EqualibriumTarget instead of the incoming value.
        UseEqualibriumTarget = !Mathf.Approximately(equalibriumTarget, -1);
        _groupContainer = new EntityEventGroup(_cachedEvent);
    }

    public FluidDerivativeTriggerDefinition SetMinValue(float value)
    {
        MinValue = value;
        return this;
    }

    public FluidDerivativeTriggerDefinition SetCompounding()
    {
        _entityEffect.SetCompounding(true);
        return this;
    }

    public FluidDerivativeTriggerDefinition SetMaxValue(float value)
    {
        MaxValue = value;
        return this;
    }

    public bool SatisifedBy(float value)
    {
        // Unlike FluidEventTriggerDefinition.SatisifedBy, both bounds here are exclusive, so a
        // value equal to MinValue or MaxValue fails.
        return value > MinValue &&
                value < MaxValue;
    }

    /// <summary>
    /// Returns the same group instance on every call, so a caller has to use the result before
    /// calling again. For Equalibrium with no target, a calculator x =&gt; x * 0.1 and a value of
    /// 40, Amount2 becomes 4 and Amount becomes 40. For any other modifier type, Amount becomes 4.
    /// </summary>
    public EntityEventGroup GetUpdatedEvent(float value, bool remove)
    {
        _cachedEvent.EventType = remove ? EEntityEventType.RemoveEntityEffect : EEntityEventType.ApplyEntityEffect;
        if (_entityEffect.GetModifierType() == EEntityEffectFluidModifierType.Equalibrium)
        {
            _entityEffect.SetAmount2(_valueToApplyCalculator(value));
            _entityEffect.SetAmount(UseEqualibriumTarget ? EqualibriumTarget : value);
        }
        else
        {
            _entityEffect.SetAmount(_valueToApplyCalculator(value));
        }
        return _groupContainer;
    }
}
