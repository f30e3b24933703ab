/*
 * Models a numeric entity stat that changes over time. Per-second continuous effects are summed
 * into a velocity, scaled by impact multipliers and clamped. On the server, Think moves the value
 * by that velocity plus a pull toward each equilibrium target. Every SetValue fires the instant
 * change triggers, and every Think then evaluates grouped triggers (value, velocity,
 * time-to-range, delta) and publishes their start, repeat and end events through OnEventPublished.
 * A velocity stat reports its velocity as its value. Value and velocity go to the owner over uLink
 * streams, with _needsOwnerUpdate marking when a write is due.
 */
using uLink;
using System.Collections.Generic;
using System.Collections;
using System;

using UnityEngine;
using System.Text;

public class StandardEntityFluidEffect : IEventPublisher, IFluidEffectStatBar, IEntityFluidEffect
{
    #region fields
    public event EventPublished OnEventPublished;

    readonly List<EventTriggerGroup> _triggerGroups;
    /// <summary>
    /// Per-second rates keyed by source; adding with an existing key replaces its rate. The stat
    /// itself is a key holding the default velocity.
    /// </summary>
    readonly Dictionary<object, float> _continuousEffects;
    /// <summary>
    /// Key is the target value and Value is the rate per second at which Think pulls toward it.
    /// </summary>
    readonly Dictionary<object, KeyValuePair<float, float>> _equalibriumEffects;
    readonly Dictionary<object, FluidEffectImpactMultiplier> _impactMultipliers;
    readonly Dictionary<object, float> _impactOffsets;
    readonly List<FluidEventTriggerDefinition> _changeTriggers;
    readonly List<FluidDerivativeTriggerDefinition> _fluidDerivativeTriggers;
    /// <summary>
    /// Filled by PushValue and drained by PopValue.
    /// </summary>
    readonly Stack<float> _valueStack;

    /// <summary>
    /// How much the source data of the last value change
    /// </summary>
    float _lastPositiveValueSourceDataImpact = 0;
    /// <summary>
    /// Within one Think, these remember the source data of the largest positive and most negative
    /// AddValue. Think picks the triggering source from them and then clears them.
    /// </summary>
    EntityEffectSourceData _lastPositiveValueSourceData = null;
    float _lastNegativeValueSourceDataImpact = 0;
    EntityEffectSourceData _lastNegativeValueSourceData = null;

    /// <summary>
    /// The event source data used on EventPublished when: - no current source, and no source provided causes
    /// </summary>
    EntityEffectSourceData _localEventSourceData;
    float _value;
    float _maxValue;
    float _minValue;


    float _velocityCache;
    /// <summary>
    /// Set by Invalidate and Reset. It is cleared only by SetVelocity and ReadFromOwnerStream.
    /// </summary>
    bool _dirtyVelocity;
    /// <summary>
    /// Set whenever the value or its inputs change, and cleared by WriteToOwnerStream.
    /// </summary>
    bool _needsOwnerUpdate;

    #endregion


    #region settings
    readonly float _defaultVelocity;
    readonly float _defaultValue;

    float _minVelocity;
    float _maxVelocity;

    bool _velocityStat;
    #endregion
    #region tracking
    /// <summary>
    /// Value at the end of the previous Think. It is the baseline for delta triggers and the
    /// velocity estimate.
    /// </summary>
    float _oldValue;
    /// <summary>
    /// Client-side direct changes made since the last Think. They are subtracted so they do not
    /// count as velocity.
    /// </summary>
    float _directValueChange;
    float _rollingVelocityAverage;
    float _lastInstantVelocity;
    #endregion
    #region stat bar display variables
    public string Icon;

    /// <summary>
    /// The inverted defaults make the visible range empty, so IsInVisibleRange is false until
    /// VisibleRange is called.
    /// </summary>
    float _visibleMax = float.MinValue;
    float _visibleMin = float.MaxValue;
    float _dangerMax = float.MinValue;
    float _dangerMin = float.MaxValue;
    Color _color;

    EEntityFluidEffectType _type;

    bool _displayInCharacterWindow;
    bool _displayInStatBar;
    #endregion
    #region property
    public string FriendlyName { get; set; }
    #endregion
    #region ctor
    public StandardEntityFluidEffect(float defaultValue, float defaultVelocity)
    {
        Icon = "SkullandCrossbones";
        _color = Color.red;
        _defaultVelocity = defaultVelocity;
        _defaultValue = defaultValue;
        _equalibriumEffects = new Dictionary<object, KeyValuePair<float, float>>();
        _continuousEffects = new Dictionary<object, float>();
        _impactMultipliers = new Dictionary<object, FluidEffectImpactMultiplier>();
        _fluidDerivativeTriggers = new List<FluidDerivativeTriggerDefinition>();
        
        _impactOffsets = new Dictionary<object, float>();
        _changeTriggers = new List<FluidEventTriggerDefinition>();
        _triggerGroups = new List<EventTriggerGroup>();
        _valueStack = new Stack<float>();
        // Value and velocity start unbounded until the fluent
        // MinValue/MaxValue/MinVelocity/MaxVelocity setters narrow them.
        _maxValue = float.MaxValue;
        _minValue = float.MinValue;
        _maxVelocity = float.MaxValue;
        _minVelocity = float.MinValue;
        _localEventSourceData = new EntityEffectSourceData();
        ResetOnRespawn = true;
        // Must run after every collection is allocated, because Reset writes into
        // _continuousEffects and walks the trigger lists.
        Reset(true);
    }
    #endregion
    #region Interface	




    public void Reset(bool resetValue)
    {
        if (resetValue)
        {
            
            _continuousEffects.Clear();
            // Reset restores only the default velocity entry. Equilibrium targets and impact
            // offsets are left in place.
            _continuousEffects[this] = _defaultVelocity;
			SetValue(_defaultValue);
            // Multipliers are cleared before CalcVelocity, so the rebuilt velocity is exactly the
            // default velocity, clamped.
            _impactMultipliers.Clear();
            _dirtyVelocity = true;
            _needsOwnerUpdate = true;
            CalcVelocity();
            _rollingVelocityAverage = 0;
            _oldValue = _defaultValue;
        }

        // Triggers are deactivated whether or not the value resets, and no end events are
        // published for them.
        for (int i = 0; i < _changeTriggers.Count; i++)
        {
            FluidEventTriggerDefinition trigger = _changeTriggers[i];
            trigger.IsActive = false;


        }

        for (int i = 0; i < _triggerGroups.Count; i++)
        {
            EventTriggerGroup group = _triggerGroups[i];
            group.CurrentlyActive = null;

            for (int k = 0; k < group.Triggers.Count; k++)
            {
                FluidEventTriggerDefinition trigger = group.Triggers[k];
                trigger.IsActive = false;
            }
        }

        for (int i = 0; i < _fluidDerivativeTriggers.Count; i++)
        {
            FluidDerivativeTriggerDefinition ftrigger = _fluidDerivativeTriggers[i];
            ftrigger.IsActive = false;
        }
    }


    public float GetPercentFull()
    {
        // Divides by the span without subtracting the minimum. For example, min 0, max 100, value
        // 50 gives 0.5. With the unbounded defaults the span overflows to infinity and the result
        // is 0.
        return _value / (_maxValue - _minValue);
    }

    public void Think(float deltaTime)
    {
        //if we are client, don't touch our velocity. Also don't calc anything, we aren't fake modeling past the velocity.
        //values are changed at the end of update
        if (uLink.Network.isServer)
        {
            CalcVelocity();
            if (!_velocityStat)
            {
                // Equalization is summed separately and added together with velocity × deltaTime
                // in one SetValue call.
                float equalizationAmount = 0;
                IEnumerator<KeyValuePair<object, KeyValuePair<float, float>>> enumerator = _equalibriumEffects.GetEnumerator();
                //we track provisional value by adding the delta to it on each iteration
                //this allows us to equalize against multiple rules, in addition to velocity
                //thus the algorithms of each equalization are preserved.
                float provisionalValue = _value;
                while (enumerator.MoveNext())
                {
                    KeyValuePair<object, KeyValuePair<float, float>> equalibriumEffect = enumerator.Current;
                    // Worked example: target 10, value 8, rate 5, dt 0.1. The gap is 2 and the
                    // step is 0.5, so the value moves 0.5. If the gap were 0.3 it would move
                    // exactly 0.3 and stop on the target without overshooting.
                    float unPredictedAmountNeeded = equalibriumEffect.Value.Key - provisionalValue;
                    float predictionAmount;
                    if (Mathf.Abs(unPredictedAmountNeeded) < Mathf.Abs(equalibriumEffect.Value.Value * deltaTime))
                    {
                        predictionAmount = unPredictedAmountNeeded;
                    }
                    else
                    {
                        predictionAmount = Mathf.Sign(unPredictedAmountNeeded) * equalibriumEffect.Value.Value * deltaTime;
                    }


                    equalizationAmount += predictionAmount;
                    // Later equilibria measure their gap from the provisional value. Several
                    // targets therefore combine in dictionary enumeration order rather than each
                    // seeing the raw value.
                    provisionalValue += predictionAmount;
                }

                // The combined result is clamped by SetValue and tagged StatRelated, so it does
                // not count as a direct change.
                SetValue(_value + _velocityCache * deltaTime + equalizationAmount, EntityEffectSourceData.StatRelated);
            }
            else
            {
                // A velocity stat skips SetValue here; CalcVelocity fires its instant triggers
                // instead.
                _value = _velocityCache;
            }
            ApplyFluidDerivatives(_value);
        }

        //track velocity as a rolling average
        float instantVelocity = (_value - _oldValue - _directValueChange) / deltaTime;
        // The jump is compared with the previous instant sample, not the average. A sample more
        // than 5 away from the last one is recorded but not blended.
        if (Mathf.Abs(_lastInstantVelocity - instantVelocity) < 5f) //changes in velocity this big are presumed to be teleporting or respawning
        {
            // Each sample moves the average 40% of the way. For example, an average of 0 with a
            // sample of −4 becomes −1.6.
            _rollingVelocityAverage = Mathf.Lerp(_rollingVelocityAverage, instantVelocity, 0.4f);
        }
        _lastInstantVelocity = instantVelocity;


        _directValueChange = 0;
        float newValue = _value;
        EntityEffectSourceData triggeringSourceData;
        // A rise is attributed to the largest positive AddValue source, which may be null.
        // Anything else is attributed to the most negative source, falling back to StatRelated.
        if (_value > _oldValue)
        {
            triggeringSourceData = _lastPositiveValueSourceData;
        }
        else
        {
            triggeringSourceData = _lastNegativeValueSourceData ?? EntityEffectSourceData.StatRelated;
        }
        TriggerEventGroups(newValue, triggeringSourceData);
        // The per-Think tracking is cleared so the next Think attributes only its own changes.
        _oldValue = _value;
        _lastPositiveValueSourceData = null;
        _lastNegativeValueSourceData = null;
        _lastPositiveValueSourceDataImpact = 0;
        _lastNegativeValueSourceDataImpact = 0;
    }


    /// <summary>
    /// Each group keeps at most one active trigger, and the first satisfied trigger in list order
    /// wins. Once it starts or retriggers the loop breaks, so later triggers in that group are not
    /// examined. An active trigger that is no longer satisfied ends, and checking continues past
    /// it.
    /// </summary>
    protected void TriggerEventGroups(float newValue, EntityEffectSourceData sourceData = null)
    {
        float time = Time.time;
        for (int i = 0; i < _triggerGroups.Count; i++)
        {
            EventTriggerGroup group = _triggerGroups[i];
            //server cannot process client only groups
            //client cannot proess server only groups



            if (group.RunClientSide ^ uLink.Network.isClient) continue;


            for (int k = 0; k < group.Triggers.Count; k++)
            {
                FluidEventTriggerDefinition trigger = group.Triggers[k];

                if (IsTriggerSatisfied(trigger, newValue, sourceData))
                {
                    if (group.CurrentlyActive == trigger)
                    {
                        // Repeats fire only after RetriggerTime seconds have passed since
                        // LastRetrigger.
                        if (time - trigger.LastRetrigger > trigger.RetriggerTime)
                        {
                            ReTrigger(trigger, sourceData);
                            trigger.LastRetrigger = time;
                        }

                        break;
                    }

                    // Switching to a new trigger publishes the old trigger's end event before the
                    // new trigger's start event.
                    if (group.CurrentlyActive != null)
                    {
                        EndTrigger(group.CurrentlyActive, sourceData);

                    }
                    StartTrigger(trigger, sourceData);
                    group.CurrentlyActive = trigger;
                    break;
                }
                else if (group.CurrentlyActive == trigger)
                {
                    EndTrigger(trigger, sourceData);
                    group.CurrentlyActive = null;
                }
            }
        }


    }

    private void StartTrigger(FluidEventTriggerDefinition trigger, EntityEffectSourceData sourceData)
    {
        if (trigger.StartEvent != null) PublishEvent(trigger.StartEvent, sourceData);
        trigger.IsActive = true;
    }

    private void ReTrigger(FluidEventTriggerDefinition trigger, EntityEffectSourceData sourceData)
    {
        if (trigger.RepeatEvent != null) PublishEvent(trigger.RepeatEvent, sourceData);
    }

    private void EndTrigger(FluidEventTriggerDefinition trigger, EntityEffectSourceData sourceData)
    {
        if (trigger.EndEvent != null) PublishEvent(trigger.EndEvent, sourceData);
        trigger.IsActive = false;
    }
    /// <summary>
    /// The flags are tested in order (velocity, time, delta, plain), so the first flag set decides
    /// the kind of check.
    /// </summary>
    public bool IsTriggerSatisfied(FluidEventTriggerDefinition trigger, float newValue, EntityEffectSourceData sourceData)
    {
        if (trigger.VelocityTrigger)
        {
            // Velocity triggers read the current _value and the smoothed velocity, not the
            // newValue argument.
            return trigger.SatisifedBy(_value) && trigger.SatisifedByVelocity(_rollingVelocityAverage);
        }
        else if (trigger.TimeTrigger)
        {
            // Arguments are passed max first, matching GetTimeToRange's parameter order.
            float time = GetTimeToRange(trigger.MaxValue, trigger.MinValue);
            return trigger.SatisifedByTime(time);
        }
        else if (trigger.DeltaTrigger)
        {
            // Delta triggers compare against the value from the end of the previous Think.
            return trigger.SatisifedByDelta(newValue, _oldValue);
        }
        else
        {
            return trigger.SatisifedBy(newValue);
        }
    }
    protected void TriggerEventsInstant(float newValue, float oldValue, EntityEffectSourceData sourceData = null)
    {
        if (sourceData != null)
        {
            // Writes the change onto the caller's source data object. For example, going from 100
            // to 80 sets Value to −20.
            sourceData.Value = newValue - oldValue;
        }

        float time = Time.time;
        for (int i = 0; i < _changeTriggers.Count; i++)
        {
            FluidEventTriggerDefinition trigger = _changeTriggers[i];

            // The repeat event is published without source data, so PublishEvent falls back to
            // _localEventSourceData.
            if (trigger.RepeatEvent != null && trigger.IsActive && time - trigger.LastRetrigger > trigger.RetriggerTime)
            {
                PublishEvent(trigger.RepeatEvent);
                trigger.LastRetrigger = time;
            }
            //data change triggers will always fire one after another
            if ((trigger.SatisifedBy(newValue) && !trigger.IsActive && !trigger.TriggerOnChange) || (trigger.TriggerOnChange && !Mathf.Approximately(newValue, oldValue)))
            {

                if (trigger.StartEvent != null) PublishEvent(trigger.StartEvent, sourceData);
                trigger.IsActive = !trigger.TriggerOnChange;
            }
            //cancels and inactive triggers will take their primary event
            if (trigger.IsActive && !trigger.SatisifedBy(newValue) && !trigger.TriggerOnChange)
            {

                if (trigger.EndEvent != null) PublishEvent(trigger.EndEvent, sourceData);
                trigger.IsActive = false;
            }
        }
    }

    public float GetTimeToRange(float maxValue, float minValue)
    {
        //if we are moving towards min, motion is divided by min, else
        float denominator = _rollingVelocityAverage > 0 ? minValue : maxValue;
        //speed will decelerate to zero before it reaches its value.
        float numerator = minValue < _value && maxValue > _value ? 0 : denominator - _value;
        // Example: min 20, max 80, value 10. With velocity +2 the distance is 10, so 5 s. With
        // velocity −2 the distance to 80 is 70 with the opposite sign, so float.MaxValue. Zero
        // velocity also gives float.MaxValue.
        return Mathf.Approximately(_rollingVelocityAverage, 0)

            ? float.MaxValue

            : numerator != 0 && !Mathf.Approximately(Mathf.Sign(_rollingVelocityAverage), Mathf.Sign(numerator))

                ? float.MaxValue

                : numerator / _rollingVelocityAverage;
      
    }

    public float GetMaxDanger()
    {
        return _dangerMax;
    }
    public float GetMinDanger()
    {
        return _dangerMin;
    }

    /// <summary>
    /// Called only from the server branch of Think. Each Think while satisfied publishes a fresh
    /// event built from the value. The first Think after leaving the range publishes one more,
    /// built with the true flag.
    /// </summary>
    protected void ApplyFluidDerivatives(float newValue)
    {
        for (int i = 0; i < _fluidDerivativeTriggers.Count; i++)
        {
            FluidDerivativeTriggerDefinition trigger = _fluidDerivativeTriggers[i];
            if (trigger.SatisifedBy(newValue))
            {
                PublishEvent(trigger.GetUpdatedEvent(newValue, false));
                trigger.IsActive = true;
            }
            if (trigger.IsActive && !trigger.SatisifedBy(newValue))
            {
                PublishEvent(trigger.GetUpdatedEvent(newValue, true));
                trigger.IsActive = false;
            }
        }
    }

    protected void PublishEvent(EntityEventGroup group, EntityEffectSourceData sourceData = null)
    {
        // Nothing is published when there are no subscribers.
        if (OnEventPublished != null)
        {
            for (int i = 0; i < group.Events.Count; i++)
            {
                EntityEventData entityEvent = group.Events[i];

                // Missing source data falls back to _localEventSourceData. Whichever object is
                // used has LastEffectSource overwritten with this stat's type.
                sourceData = sourceData ?? _localEventSourceData;
                sourceData.LastEffectSource = _type;

                if (entityEvent.EventType == EEntityEventType.EventGroup)
                {
                    // Data is cast to List<EntityEventData>, and the cast throws if Data is any
                    // other type. Nested entries are published directly and are not expanded
                    // further.
                    List<EntityEventData> datas = (List<EntityEventData>)entityEvent.Data;
                    for (int k = 0; k < datas.Count; k++)
                    {
                        OnEventPublished(datas[k], sourceData);
                    }
                }
                else
                {
                    OnEventPublished(entityEvent, sourceData);
                }
            }
        }
    }

    public void AddContinuousEffect(object sourceKey, float amountPerSecond)
    {
        // Invalidate marks the velocity dirty, so the next CalcVelocity or GetVelocity rebuilds it
        // from all sources.
        Invalidate();
        _continuousEffects[sourceKey] = amountPerSecond;
    }

    public bool RemoveContinuousEffect(object sourceKey)
    {
        Invalidate();
        return _continuousEffects.Remove(sourceKey);
    }

    public void AddImpactMultiplier(object sourceKey, float multiplier, bool compounding, bool applyNegative = true, bool applyPosite = true, float minValue = float.MinValue, float maxValue = float.MaxValue)
    {
        Invalidate();
        // One multiplier per key. MinValue and MaxValue bound the stat's current value, not the
        // amount being scaled.
        _impactMultipliers[sourceKey] = new FluidEffectImpactMultiplier() { ApplyNegative = applyNegative, ApplyPositive = applyPosite, Compounding = compounding, Value = multiplier, MinValue = minValue, MaxValue = maxValue };
    }

    public bool RemoveImpactMultiplier(object sourceKey)
    {
        Invalidate();
        return _impactMultipliers.Remove(sourceKey);
    }

    public void AddImpactOffset(object sourceKey, float offsetPerSecond)
    {
        Invalidate();
        // Offsets are applied only by AddValue when applyImpactOffsets is set. They never affect
        // velocity.
        _impactOffsets[sourceKey] = offsetPerSecond;
    }

    public StandardEntityFluidEffect SetImpactDefaultOffset(float amount)
    {
        // Uses the stat itself as the key, so repeated calls replace the default offset.
        AddImpactOffset(this, amount);
        return this;
    }

    public bool RemoveImpactOffset(object sourceKey)
    {
        Invalidate();
        return _impactOffsets.Remove(sourceKey);
    }

    public bool RemoveEqualibrium(object sourceKey)
    {
        Invalidate();
        return _equalibriumEffects.Remove(sourceKey);
    }

    public virtual float GetValue()
    {

        // A velocity stat reports its velocity as its value.
        return _velocityStat ? GetVelocity() : _value;

    }

    /// <summary>
    /// used primarily for testing
    /// </summary>
    public void PushValue()
    {
        _valueStack.Push(_value);
    }

    /// <summary>
    /// used primarily for testing
    /// </summary>
    public void PopValue()
    {
        if (_valueStack.Count > 0)
        {
            // Goes through SetValue, so the restored value is clamped and fires instant triggers.
            // An empty stack does nothing.
            SetValue(_valueStack.Pop());
               
        }
    }

    public StandardEntityFluidEffect DisplayInCharacterWindow()
    {
        _displayInCharacterWindow = true;
        return this;
    }

    public void SetValue(float absoluteValue, EntityEffectSourceData sourceData = null)
    {
        // Example: max 100, value 95, SetValue(120). The value is clamped to 100, marked for owner
        // update, and instant triggers see 100 against 95.
        float clamped = Mathf.Clamp(absoluteValue, _minValue, _maxValue);
        if (Math.Abs(_value - clamped) > .00001f)
        {
            _needsOwnerUpdate = true;
        }

        // Triggers run before _value is assigned, so handlers that call GetValue still see the old
        // value.
        TriggerEventsInstant(clamped, _value, sourceData);

        _value = clamped;




    }

    public StandardEntityFluidEffect AddDefaultEqualibrium(float target, float rate)
    {
        AddEqualibrium(this, target, rate);
        return this;
    }
    public void SetVelocity(float absoluteValue)
    {
        _velocityCache = absoluteValue;
        _dirtyVelocity = false;
    }

    public void AddEqualibrium(object sourceKey, float targetValue, float halfRate)
    {

        // No Invalidate here. The rate is used directly as units per second toward targetValue in
        // Think.
        _equalibriumEffects[sourceKey] = new KeyValuePair<float, float>(targetValue, halfRate);
    }
    public float AddValue(float relativeValue, EntityEffectSourceData sourceData, bool applyImpactMultipliers = false, bool applyImpactOffsets = false)
    {

        // Multipliers scale the amount before offsets reduce it.
        if (applyImpactMultipliers) ApplyImpactMultipliers(ref relativeValue);
        if (applyImpactOffsets) ApplyImpactOffsets(ref relativeValue);
        float oldValue = _value;
        SetValue(_value + relativeValue, sourceData);




        // Attribution uses the requested amount before clamping. A zero amount matches neither
        // branch and is not recorded.
        if (relativeValue > 0)
        {
            if (relativeValue > _lastPositiveValueSourceDataImpact)
            {
                _lastPositiveValueSourceData = sourceData;
                _lastPositiveValueSourceDataImpact = relativeValue;
            }
        }
        else if (relativeValue < _lastNegativeValueSourceDataImpact)
        {
            _lastNegativeValueSourceData = sourceData;
            _lastNegativeValueSourceDataImpact = relativeValue;
        }


        // On clients, direct changes from any source other than StatRelated are excluded from
        // Think's velocity estimate.
        if (sourceData != EntityEffectSourceData.StatRelated && !uLink.Network.isServer)
        {
            _directValueChange += (_value - oldValue);
        }
        // Returns the change actually applied after clamping. For example, value 95, max 100,
        // AddValue(10) returns 5.
        return _value - oldValue;
    }

    protected void CalcVelocity()
    {
        // Velocity is rebuilt only while dirty. Otherwise the cached figure is kept.
        if (!_dirtyVelocity) return;

        float oldVelocity = _velocityCache;


        _velocityCache = 0;
        IEnumerator<float> iterator = _continuousEffects.Values.GetEnumerator();
        while(iterator.MoveNext())
        {
            _velocityCache += iterator.Current;
        }
        // Multipliers are checked against the stat's current value before the clamp to the
        // velocity limits.
        ApplyImpactMultipliers(ref _velocityCache);
        _velocityCache = Mathf.Clamp(_velocityCache, _minVelocity, _maxVelocity);


        // Velocity stats fire instant triggers here, because their value never passes through
        // SetValue.
        if (_velocityStat)
        {
            TriggerEventsInstant(_velocityCache, oldVelocity);
        }
    }

    /// <summary>
    /// There are two passes. Non-compounding multipliers are each taken against the original amount
    /// and added once. Compounding ones then scale the running result one after another. Example:
    /// 10 with non-compounding 0.5 and 0.2 gives 17, and a compounding 0.1 then gives 18.7.
    /// </summary>
    protected void ApplyImpactMultipliers(ref float value)
    {
        float baseImpactValue = 0;
        IEnumerator<FluidEffectImpactMultiplier> iterator = _impactMultipliers.Values.GetEnumerator();
        while(iterator.MoveNext())
        {
            FluidEffectImpactMultiplier impactMutliplier = iterator.Current;
            if (!impactMutliplier.ApplyNegative && value < 0) continue;
            if (!impactMutliplier.ApplyPositive && value > 0) continue;
            // The range test reads the stat value _value, not the amount being scaled.
            if (impactMutliplier.MinValue > _value || impactMutliplier.MaxValue < _value) continue;

            else if (!impactMutliplier.Compounding)
            {                
                baseImpactValue += value * impactMutliplier.Value;
            } 
        }

        value += baseImpactValue;


        iterator = _impactMultipliers.Values.GetEnumerator();
        while (iterator.MoveNext())
        {
            FluidEffectImpactMultiplier impactMutliplier = iterator.Current;
            // Sign filters are rechecked against the amount already changed by the first pass.
            if (!impactMutliplier.ApplyNegative && value < 0) continue;
            if (!impactMutliplier.ApplyPositive && value > 0) continue;
            if (impactMutliplier.MinValue > _value || impactMutliplier.MaxValue < _value) continue;
            if (impactMutliplier.Compounding)
            {                
                value += value * impactMutliplier.Value;
            } 
        }
    }

    protected void ApplyImpactOffsets(ref float value)
    {       
        IEnumerator<float> iterator = _impactOffsets.Values.GetEnumerator();
        float impactValue;
        while(iterator.MoveNext())
        {
            impactValue = iterator.Current;
            // Offsets only shrink the amount toward zero and never flip its sign. For example, +5
            // with −8 gives 0, and −5 with +2 gives −3. Offsets with the same sign as the amount
            // are ignored.
            if (value > 0 && impactValue < 0)
            {
                value = Math.Max(value + impactValue, 0);
            }
            else if (value < 0 && impactValue > 0)
            {
                value = Math.Min(value + impactValue, 0);
            }      
        }
    }

    public float GetVelocity()
    {
        if (_dirtyVelocity) CalcVelocity();
        return _velocityCache;
    }


    #endregion
    #region serialization

    public void WriteToOwnerStream(uLink.BitStream stream)
    {
        // Writes the value then the velocity; ReadFromOwnerStream reads in the same order. For a
        // velocity stat both fields carry the velocity.
        stream.WriteSingle(GetValue());
        stream.WriteSingle(GetVelocity());


        _needsOwnerUpdate = false;
    }
    public void ReadFromOwnerStream(uLink.BitStream stream)
    {
        // Raw assignment, with no clamping and no instant triggers.
        _value = stream.ReadSingle();
        _velocityCache = stream.ReadSingle();
        _dirtyVelocity = false;
        // On the server the received velocity is discarded and replaced by the default.
        // _dirtyVelocity was cleared above, so it is not recomputed until the next Invalidate.
        if (uLink.Network.isServer) _velocityCache = GetDefaultVelocity();
    }


    public bool NeedsOwnerUpdate()
    {
        return _needsOwnerUpdate;
    }
    #endregion
    #region Fluent set methods

    public StandardEntityFluidEffect MaxValue(float maxValue)
    {
        _maxValue = maxValue;

        return this;
    }

    public StandardEntityFluidEffect MinValue(float minValue)
    {
        _minValue = minValue;
        return this;
    }

    public StandardEntityFluidEffect MaxVelocity(float maxVelocity)
    {
        _maxVelocity = maxVelocity;
        return this;
    }
    public StandardEntityFluidEffect MinVelocity(float minVelocity)
    {
        _minVelocity = minVelocity;
        return this;
    }

    public StandardEntityFluidEffect AddEventTrigger(FluidEventTriggerDefinition def)
    {
        // High-priority and on-change triggers are checked on every SetValue. Others each get
        // their own one-trigger group, checked once per Think.
        if (def.HighPriority || def.TriggerOnChange)
        {

            _changeTriggers.Add(def);
        }
        else
        {
            _triggerGroups.Add(new EventTriggerGroup().Add(def));
        }

        return this;
    }

    public StandardEntityFluidEffect AddEventTrigger(EventTriggerGroup def)
    {
        _triggerGroups.Add(def);
        return this;
    }
    public StandardEntityFluidEffect AddFluidDerivative(FluidDerivativeTriggerDefinition def)
    {
        _fluidDerivativeTriggers.Add(def);
        return this;
    }

    public StandardEntityFluidEffect DisplayInStatBar()
    {
        _displayInStatBar = true;
        return this;
    }

    /*
     * Sets the name displayed when one of the following is true
     * 1. This stat value is output to combat text
     * 2. This Stat Bar is visible via DisplayInStatBar();
     */
    public StandardEntityFluidEffect SetFriendlyName(string name)
    {
        FriendlyName = name;
        return this;
    }

    public StandardEntityFluidEffect VisibleRange(float min, float max)
    {
        _visibleMax = max;
        _visibleMin = min;
        return this;
    }

    public StandardEntityFluidEffect DangerRange(float min, float max)
    {
        _dangerMax = max;
        _dangerMin = min;
        return this;
    }
    #endregion
    #region Private Unified methods


    protected void Invalidate()
    {
        _dirtyVelocity = true;
        _needsOwnerUpdate = true;
    }
    #endregion

    #region IEntityFluidEffect
    public float GetDefaultVelocity()
    {
        return _defaultVelocity;
    }

    public EEntityFluidEffectType GetEffectType()
    {
        return _type;
    }

    public float GetMaxValue()
    {
        return _velocityStat ? _maxVelocity : _maxValue;
    }

    public string GetDisplayName()
    {
        return _type.ToString();
    }

    public bool IsInVisibleRange()
    {
        float val = GetValue();
        return (val >= _visibleMin) && (val <= _visibleMax);
    }

    public StandardEntityFluidEffect VelocityStat()
    {
        // Value limits of 0 make SetValue clamp to 0, while GetValue returns the velocity instead.
        _maxValue = 0;
        _minValue = 0;
        _velocityStat = true;
        return this;
    }
    public float GetMinValue()
    {
        return _minValue;
    }
    public String GetIcon()
    {
        return Icon;
    }
    #endregion

    #region IFluidEffectStatBar
    public float GetRealVelocity()
    {
        return _rollingVelocityAverage;
    }

    public void SetType(EEntityFluidEffectType type)
    {
        _type = type;
    }
    #endregion
    #region IPoolableItem
    public bool ResetOnRespawn { get; private set; }

    public EEntityFluidEffectType ResolveTargetType()
    {
        return _type;
    }

    public StandardEntityFluidEffect SetResetOnSpawn(bool resetOnSpawn)
    {
        this.ResetOnRespawn = resetOnSpawn;
        return this;
    }
    #endregion


    public Color GetColor()
    {
        return _color;
    }

    public bool DoesDisplayStatBar()
    {
        return _displayInStatBar;
    }

    public StandardEntityFluidEffect SetIcon(string icon)
    {
        Icon = icon;
        return this;
    }

    public StandardEntityFluidEffect SetColor(Color color)
    {
        _color = color;
        return this;
    }
    #region IFluidEffectCharacterWindow
    public string GetFormattedInfoString()
    {
        StringBuilder sb = new StringBuilder();
        float value = GetValue();
        return sb.Append(value.ToString()).ToString();
    }

    public bool GetDisplayInCharacterWindow()
    {
        return _displayInCharacterWindow;
    }

    public bool IsVelocityStat()
    {
        return _velocityStat;
    }

    #endregion
}
