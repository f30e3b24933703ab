/*
 * Plain data records that describe when an item turns into something else.
 * ItemInstance.ApplyEffectTick reads the resource kind: the range, the timing, the fall-off,
 * whether the item is consumed and the result item. The event kind is keyed to an entity event
 * type instead.
 */
using Assets.Scripts.Core;

public class EntityStatResourceTransition
{
    public int ResultItemId;
    public EntityEventData RaiseOnTransition;
    public float RequiredDuration;
    public float FallOff;
    public bool TransitionStack;
    public string Description;
    /// <summary>
    /// With None, no fluid effect is looked up, and the value tested against MinValue and MaxValue
    /// is 0.
    /// </summary>
    public EEntityFluidEffectType SourceEffectType = EEntityFluidEffectType.None;
    public float MinValue = float.MinValue;
    public float MaxValue = float.MaxValue;
    public bool DestroySelf = true;
}

public class EntityStatEventTransition
{
    public int ResultItemId;
    public EntityEventData RaiseOnTransition;
    public EEntityEventType SourceEventType;
}
