/*
 * Holds one stack of an item: its count, a spare byte and one timer per resource transition of the
 * item. SetData (re)initialises an instance, so pooled objects, such as those ItemSerializer takes
 * from ClassInstancePool, can be reused. Stack operations move counts between instances and hand
 * an instance to GlobalItemManager.DestroyItem when its count reaches zero. ApplyEffectTick
 * advances the timers against the fluid effects of the storing entity. When a timer completes, it
 * raises the transition's event, consumes the stack and gives the result item.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

public class ItemInstance
{
    public int StackSize { get; set; }

    public IItem Item { get; set; }

    public object ItemState;

    /// <summary>
    /// The timers are indexed by position in Item.ResourceTransitions. They are pre-filled to 40
    /// entries, so an item may have at most 40 transitions.
    /// </summary>
    private List<float> _transitionAccumulatorList;

    private EntityEffectSourceData _eventSource;

    /// <summary>
    /// A free per-instance byte, sent with the instance. AutomaticGunItem keeps the rounds in its
    /// clip here.
    /// </summary>
    public byte AuxData;

    public void SetData(IItem item, int stackSize)
    {
        // Allocation happens only on first use. Later calls on a pooled instance reuse the list
        // and only zero it.
        if (_eventSource == null)
        {
            _eventSource = new EntityEffectSourceData();
            _transitionAccumulatorList = new List<float>(40);
        }
        StackSize = stackSize;
        Item = item;
        ClearAccumulators();
    }

    private void ClearAccumulators()
    {
        _transitionAccumulatorList.Clear();
        for (var i = 0; i < 40; i++)
        {
            _transitionAccumulatorList.Add(0);
        }
    }

    /// <summary>
    /// Leaves the timer list unallocated; SetData must run before ApplyEffectTick.
    /// </summary>
    public ItemInstance()
    {
    }

    public ItemInstance(IItem item, int stackSize)
    {
        SetData(item, stackSize);
    }

    public bool StacksWith(ItemInstance iteminstance)
    {
        // The check is delegated to the other instance's item.
        return iteminstance.Item.StacksWith(Item);
    }

    public ItemInstance SplitStack()
    {
        // Integer halving moves the rounded-down half. A stack of 5 keeps 3 and returns 2; a stack
        // of 1 keeps 1 and returns an instance of size 0.
        var half = StackSize/2;
        ReduceStackSize(half);
        return new ItemInstance(Item, half);
    }

    public ItemInstance AddToStack(ItemInstance otherItem, int stackSizeOverride = int.MaxValue)
    {
        // The room left is measured against the smaller of the item's cap and the override. For
        // example, with a cap of 10, this stack at 7 and the other at 5, 3 move and the other
        // keeps 2.
        var maxAddAmount = Mathf.Min(Item.MaxStackSize, stackSizeOverride) - StackSize;
        StackSize += otherItem.ReduceStackSize(maxAddAmount);

        // An emptied source has already been destroyed in ReduceStackSize. The caller gets null
        // back instead of it.
        if (otherItem.StackSize == 0)
        {
            otherItem = null;
        }
        return otherItem;
    }

    public int ReduceStackSize(int amount)
    {
        // Removes no more than is held. Asking for 5 from a stack of 3 removes 3, returns 3 and
        // destroys the instance.
        var amountReduced = Mathf.Min(amount, StackSize);
        StackSize -= amountReduced;
        if (StackSize == 0)
        {
            GlobalItemManager.DestroyItem(this);
        }
        return amountReduced;
    }

    /// <summary>
    /// At most one transition completes per call, and the method returns at once when it does. The
    /// result is therefore 0, or 10000 when a result item was given.
    /// </summary>
    public int ApplyEffectTick(IStorable storage, float deltaTime)
    {
        var itemsTransformed = 0;

        var resourceTransitions = Item.ResourceTransitions;
        for (var i = 0; i < resourceTransitions.Count; i++)
        {
            var stats = storage.GetEntityStats();
            var transition = resourceTransitions[i];

            var effect = stats.GetFluidEffect(transition.SourceEffectType);
            // A transition keyed to a fluid effect that the entity does not have is skipped. Its
            // timer is left untouched.
            if (effect == null && transition.SourceEffectType != EEntityFluidEffectType.None)
            {
                continue;
            }

            var effectValue = (transition.SourceEffectType == EEntityFluidEffectType.None)
                ? 0
                : effect.GetValue();

            var accumulator = _transitionAccumulatorList[i];

            // Both bounds are inclusive. The defaults of float.MinValue and float.MaxValue accept
            // any value.
            if (effectValue <= transition.MaxValue && effectValue >= transition.MinValue)
            {
                // For example, with RequiredDuration 5 and ticks of 1 s, the fifth in-range tick
                // completes the transition.
                accumulator += deltaTime;
                //if this items requirments of full exposure are meet, do some damage
                if (accumulator >= transition.RequiredDuration)
                {
                    //trigger player event to apply effect to stat
                    if (transition.RaiseOnTransition != null)
                    {
                        //required for entties that supply source info
                        _eventSource.EntitySource = stats.gameObject;
                        _eventSource.Location = stats.gameObject.transform.position;
                        // Normal is fixed to Vector3.forward; it does not depend on the item or
                        // the entity.
                        _eventSource.Normal = Vector3.forward;
                        stats.HandleEvent(transition.RaiseOnTransition, _eventSource);
                    }

                    //keep a copy so we can cache changes
                    var stackSizeMedium = StackSize;
                    //reduce stack size of item in medium
                    if (transition.DestroySelf)
                    {
                        ReduceStackSize(transition.TransitionStack ? stackSizeMedium : 1);
                        // Storage is invalidated only when this item was consumed.
                        storage.Invalidate(true);
                    }

                    if (transition.ResultItemId != 0)
                    {
                        var resultItem = Singleton<GlobalItemManager>.Instance.GetItem(transition.ResultItemId);
                        Singleton<GlobalItemManager>.Instance.GiveItem(resultItem, transition.TransitionStack ? stackSizeMedium : 1, storage);
                        itemsTransformed += 10000;
                    }

                    //reset accumulator
                    _transitionAccumulatorList[i] = 0;
                    //exit now and start next tick
                    return itemsTransformed;
                }
            }
            else if (transition.FallOff > 0 && accumulator > 0)
            {
                // Out of range with a positive FallOff, the timer drains at FallOff per second.
                // For example, a timer at 3 with FallOff 2 and a 1 s tick drops to 1.
                accumulator -= deltaTime * transition.FallOff;
            }
            else if (transition.FallOff < 0)
            {
                // A negative FallOff resets the timer as soon as the value leaves the range. A
                // FallOff of 0 holds it.
                accumulator = 0;
            }

            // The timer is written back clamped at zero, so fall-off never drives it negative.
            _transitionAccumulatorList[i] = Mathf.Max(0, accumulator);
        }

        return itemsTransformed;
    }

    public void ChangeItem(IItem newItem)
    {
        Item = newItem;
    }
}
