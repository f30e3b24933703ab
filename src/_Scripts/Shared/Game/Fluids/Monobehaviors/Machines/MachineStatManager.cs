/*
 * Handles the end of a placed machine's life on the stat events it receives. Dead starts true and
 * is cleared only by OnNetInstantiate, so events that arrive before network instantiation are
 * ignored. A Die, Disassembled or Explode event marks the machine dead, drops any stored items and
 * network-destroys it. Disassembly also refunds RefundItem, and Explode also spawns a server
 * explosion configured from ExplosionConfiguration.
 */
using UnityEngine;

public class MachineStatManager : HurtMonoBehavior
{
    public EItemCode RefundItem;
    public int RefundAmount = 1;
    public bool Dead = true;
    private EntityStats _stats;
    public ExplosionConfiguration ExplosionConfiguration;

    public void Awake()
    {
        _stats = GetComponent<EntityStats>();
        // Without EntityStats, nothing subscribes, so the machine never reacts to stat events.
        if (_stats == null)
        {
            Debug.LogError("Failed to find stats on item " + name, this);
            return;
        }

        _stats.OnEventPublished += StatsOnEventPublished;
    }

    void OnNetInstantiate()
    {
        Dead = false;
    }

    void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData = null)
    {
        if (Dead)
        {
            return;
        }

        if (eventData.EventType == EEntityEventType.Die ||
            eventData.EventType == EEntityEventType.Disassembled ||
            eventData.EventType == EEntityEventType.Explode)
        {
            // Set before any other work, so a second terminal event arriving during this teardown
            // returns at the Dead check.
            Dead = true;
            Assets.Scripts.Core.IStorable storage = gameObject.GetComponentByInterface<Assets.Scripts.Core.IStorable>();
            if (storage != null)
            {
                storage.DropAll();
            }

            HNetworkManager.Instance.NetDestroy(networkView);

            if (eventData.EventType == EEntityEventType.Disassembled)
            {
                // The refund goes into the disassembler's IStorable if one exists on that object.
                // Otherwise, or when no source is known, RefundAmount of RefundItem is spawned as
                // a world item at the machine's position.
                if (sourceData != null && sourceData.EntitySource != null)
                {
                    Assets.Scripts.Core.IStorable playerInventory = sourceData.EntitySource.GetComponentByInterface<Assets.Scripts.Core.IStorable>();
                    if (playerInventory != null)
                    {
                        GlobalItemManager.Instance.GiveItem(RefundItem, RefundAmount, playerInventory);
                    }
                    else
                    {
                        GlobalItemManager.SpawnWorldItemNice(GlobalItemManager.Instance.ConstructItem(RefundItem, RefundAmount), transform.position);
                    }
                }
                else
                {
                    GlobalItemManager.SpawnWorldItemNice(GlobalItemManager.Instance.ConstructItem(RefundItem, RefundAmount), transform.position);
                }
            }

            if (eventData.EventType == EEntityEventType.Explode)
            {
                // The offset is rotated by the machine's rotation. With an offset of (0, 1, 0) and
                // no rotation, the explosion appears one unit above the machine.
                GameObject explosion = HNetworkManager.Instance.NetInstantiate("ExplosionServer",
                                                        transform.position + transform.rotation * ExplosionConfiguration.ExplosionOffset,
                                                              transform.rotation,
                                                              GameManager.GetSceneTime());
                IExplosion ex = explosion.GetComponentByInterface<IExplosion>();
                ex.SetData(ExplosionConfiguration);
                ex.Explode();
            }
        }
    }

    public void OnDestroy()
    {
        _stats.OnEventPublished -= StatsOnEventPublished;
    }
}
