/*
 * On the server, the first Disassembled event published by this entity's stats rolls loot from
 * LootConfig. Each rolled item goes into a drop cache made by the IStorable component, and then
 * the vehicle is network-destroyed. Dead limits this to once per network instance;
 * OnNetInstantiate resets it and subscribes to the stats events.
 */
using UnityEngine;
using Assets.Scripts.Core;

public class VehicleCorpseLoot : SlowUpdater
{

    public ELootConfig LootConfig;

    private EntityStats _stats;

    [HideInInspector]
    public bool Dead;


    private void Awake()
    {
        _stats = GetComponent<EntityStats>();
    }

    public override void OnNetInstantiate()
    {
        base.OnNetInstantiate();
        Dead = false;

        if (_stats != null)
        {
            _stats.OnEventPublished += StatsOnEventPublished;
        }
    }

    private void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (!Dead && uLink.Network.isServer)
        {
            if (eventData.EventType == EEntityEventType.Disassembled)
            {

                Dead = true;

                ItemInstance[] dropped = LootCalculator.Instance.RollConfig(this.LootConfig).ToArray();

                if (dropped.Length > 0)
                {
                    var cache = GetComponent<IStorable>().CreateDropCache();
                    // Capacity grows by one per rolled item before the items are given.
                    cache.Capacity += dropped.Length;
                    for (int i = 0; i < dropped.Length; i++)
                    {
                        Singleton<GlobalItemManager>.Instance.GiveItem(dropped[i].Item, dropped[i].StackSize, cache);
                    }
                }

                // Destruction happens even when nothing was rolled.
                Singleton<HNetworkManager>.Instance.NetDestroy(this.networkView);
            }
        }
    }
}
