using System;
using Assets.Scripts.Core;
using UnityEngine;

/// <summary>
/// Bridges the GameObject-based Execute to a typed one. It finds the EquippedHandlerBase on the
/// target, checks that the equip session matches, casts the equipped item to the event's item type,
/// and then calls the typed overload.
/// </summary>
public abstract class NetworkEventEquipBase<TEquipmentType> : NetworkEvent where TEquipmentType : IItem
{
    protected NetworkEventEquipBase()
    {
        
    }


    public new abstract void Execute(EquippedHandlerBase handler, TEquipmentType item, EEventExecutionSource source, ENetworkEventExecutionTiming timing);

    /// <summary>
    /// I'm make exception for this because it comes with handler reference
    /// </summary>
    public override void Execute(GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        EquippedHandlerBase handler = target.GetComponent<EquippedHandlerBase>();

        if (handler == null)
        {
            Debug.Log("NetworkEventEquip cant find handler on object" + target.name);
            return;
        }

        // A different SessionId means the event belongs to another equip session, so it is dropped
        // without a log.
        if (handler.EquipSessionId != SessionId)
        {
            return;
        }

        ItemInstance instance = handler.GetEquippedItem();

        if (instance == null)
        {
            return;
        }

        TEquipmentType power;

        // If the cast fails, the actual and expected types are logged and execution is skipped.
        try
        {
            power = (TEquipmentType)instance.Item;
        }
        catch (Exception)
        {
            Debug.Log("NetworkEventEquip found wrong item " + instance.Item.GetType() + " Expected:" +
                      typeof(TEquipmentType));
            return;
        }

        Execute(handler, power, source, timing);
    }


}
