/*
 * Declares fluid-stat event triggers with a fluent builder. Each FluidEventTriggerDefinition holds
 * optional start, repeat and end event groups and inclusive ranges on a value, a velocity and a
 * time, plus a minimum change. The Satisifed* methods test a single number against those limits.
 * Each setter returns the same instance, so a definition is built in one chained expression and
 * then added to an EventTriggerGroup. The runtime-state fields, such as IsActive, LastRetrigger
 * and CurrentlyActive, are only declared here; nothing in these classes reads or writes them.
 */
using System.Collections.Generic;

public class EventTriggerGroup
{
    public readonly List<FluidEventTriggerDefinition> Triggers;
    /// <summary>
    /// Nothing in this class sets this field; it starts out null.
    /// </summary>
    public FluidEventTriggerDefinition CurrentlyActive;
    public bool RunClientSide;

    public EventTriggerGroup()
    {
        Triggers = new List<FluidEventTriggerDefinition>();
    }

    /// <summary>
    /// Appends to the list in call order and returns this group, so several Add calls can be
    /// chained. Duplicates and null are accepted as given.
    /// </summary>
    public EventTriggerGroup Add(FluidEventTriggerDefinition trigger)
    {
        Triggers.Add(trigger);
        return this;
    }

    public EventTriggerGroup SetRunClientSide()
    {
        RunClientSide = true;
        return this;
    }
}

public class FluidEventTriggerDefinition
{
    public EntityEventGroup StartEvent;
    public EntityEventGroup RepeatEvent;
    public EntityEventGroup EndEvent;
    /// <summary>
    /// float.MinValue is the most negative finite float, not the smallest positive one. With these
    /// defaults, SatisifedBy accepts every finite value until a setup method narrows the range. The
    /// velocity and time limits below follow the same pattern.
    /// </summary>
    public float MinValue = float.MinValue;
    public float MaxValue = float.MaxValue;
    /// <summary>
    /// Defaults to 5. It is only stored here and is changed with SetRetriggerTime.
    /// </summary>
    public float RetriggerTime = 5f;
    public bool TriggerOnChange;
    public float MinVelocity = float.MinValue;
    public float MaxVelocity = float.MaxValue;
    public bool VelocityTrigger;
    public float MinTime = float.MinValue;
    public float MaxTime = float.MaxValue;
    public bool TimeTrigger;
    public float LastRetrigger;
    public float LastStartTrigger;
    public bool IsActive;
    public bool HighPriority;
    /// <summary>
    /// Defaults to 0, which lets SatisifedByDelta accept any nonzero change.
    /// </summary>
    public float MinDelta;
    public bool DeltaTrigger;

    /// <summary>
    /// Both bounds are inclusive. With MinValue 10 and MaxValue 20, the values 10 and 20 pass and
    /// 20.1 fails. NaN fails every comparison.
    /// </summary>
    public bool SatisifedBy(float value)
    {
        return value >= MinValue &&
                value <= MaxValue;
    }

    public bool SatisifedByVelocity(float value)
    {
        return value >= MinVelocity && value <= MaxVelocity;
    }

    public bool SatisifedByTime(float value)
    {
        return value >= MinTime && value <= MaxTime;
    }

    public bool SatisifedByDelta(float value, float oldValue)
    {
        // The test is strictly greater than MinDelta. With MinDelta 0.5, going from 5 to 5.3 gives
        // 0.3 and fails, while 5 to 5.6 passes. An unchanged value never passes, even when
        // MinDelta is 0.
        return System.Math.Abs(value - oldValue) > MinDelta;
    }

    /// <summary>
    /// Creates the group on the first call. Each further call appends another event, so one start
    /// trigger can fire several events in the order they were added.
    /// </summary>
    public FluidEventTriggerDefinition SetupStartEvent(EEntityEventType type, object data = null)
    {
        if (StartEvent == null)
        {
            StartEvent = new EntityEventGroup();
        }

        StartEvent.Events.Add(new EntityEventData { Data = data, EventType = type });

        return this;
    }

    public FluidEventTriggerDefinition AlertLevel(string description, int level = 0)
    {
        // The pair holds the level as its key and the description as its value, which is the
        // reverse of the parameter order.
        this.SetupStartEvent(EEntityEventType.SetAlertLevel, new KeyValuePair<int, string>(level, description));
        return this;
    }

    public FluidEventTriggerDefinition SetVelocityTrigger()
    {
        VelocityTrigger = true;
        return this;
    }

    public FluidEventTriggerDefinition SetTimeTrigger()
    {
        TimeTrigger = true;
        return this;
    }
    public FluidEventTriggerDefinition SetDeltaTrigger()
    {
        DeltaTrigger = true;
        return this;
    }

    public FluidEventTriggerDefinition SetMinDelta(float delta)
    {
        MinDelta = delta;
        return this;
    }

    public FluidEventTriggerDefinition SetHighPriority(bool highPriority = true)
    {
        HighPriority = highPriority;
        return this;
    }

    public FluidEventTriggerDefinition SetupRepeatEvent(EEntityEventType type, object data)
    {
        if (RepeatEvent == null)
        {
            RepeatEvent = new EntityEventGroup();
        }

        RepeatEvent.Events.Add(new EntityEventData { Data = data, EventType = type });

        return this;
    }

    public FluidEventTriggerDefinition SetRetriggerTime(float time)
    {
        RetriggerTime = time;
        return this;
    }

    public FluidEventTriggerDefinition SetTriggerOnChange(bool triggerOnChange = true)
    {
        TriggerOnChange = triggerOnChange;
        return this;
    }

    public FluidEventTriggerDefinition SetupEndEvent(EEntityEventType type, object data = null)
    {
        if (EndEvent == null)
        {
            EndEvent = new EntityEventGroup();
        }

        EndEvent.Events.Add(new EntityEventData { Data = data, EventType = type });

        return this;
    }

    public FluidEventTriggerDefinition SetupMaxValue(float maxValue)
    {
        MaxValue = maxValue;
        return this;
    }

    public FluidEventTriggerDefinition SetupMinValue(float minValue)
    {
        MinValue = minValue;
        return this;
    }
    
    public FluidEventTriggerDefinition SetupMinVelocity(float minValue)
    {
        MinVelocity = minValue;
        return this;
    }

    public FluidEventTriggerDefinition SetupMaxVelocity(float maxVel)
    {
        MaxVelocity = maxVel;
        return this;
    }

    public FluidEventTriggerDefinition SetupMinTime(float minValue)
    {
        MinTime = minValue;
        return this;
    }

    public FluidEventTriggerDefinition SetupMaxTime(float maxVel)
    {
        MaxTime = maxVel;
        return this;
    }

    /// <summary>
    /// StartEvent must already exist, because its Events list is read directly. For each
    /// ApplyEntityEffect start event, this adds a RemoveEntityEffect end event with the same Data
    /// object. All other start event types are not mirrored.
    /// </summary>
    public FluidEventTriggerDefinition SetupMirrorEndEvent()
    {
        for (int i = 0; i < StartEvent.Events.Count; i++)
        {
            EntityEventData item = StartEvent.Events[i];
            if (item.EventType == EEntityEventType.ApplyEntityEffect)
            {
                SetupEndEvent(EEntityEventType.RemoveEntityEffect, item.Data);
            }
        }

        return this;
    }

    public FluidEventTriggerDefinition SetupStartAsRepeatEvent()
    {
        // Both fields then refer to the same group. Later SetupStartEvent calls also change the
        // repeat event, and if StartEvent is still null, RepeatEvent becomes null.
        RepeatEvent = StartEvent;
        return this;
    }
}
