/*
 * On the server, rolls LootConfig once when this node dies, then destroys its networked root after
 * 0.01 seconds. When the killing entity has an IStorable within MaxAutocollectDistance of the
 * node, every item goes to it through GlobalItemManager.GiveItem. Otherwise the items drop at the
 * node position offset by _centerOfMassPoint.
 */
using Assets.Scripts.Core;
using UnityEngine;
using uLink;

public class ResourceNodeOneRoll : HurtMonoBehavior
{

    public ELootConfig LootConfig;

    private EntityStats _stats;

    public float MaxAutocollectDistance = 5f;

    public Vector3 _centerOfMassPoint;

    private void Awake()
    {
        _stats = GetComponent<EntityStats>();
        _stats.OnEventPublished += _stats_OnEventPublished;
    }

    private void _stats_OnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (uLink.Network.isServer && eventData.EventType == EEntityEventType.Die)
        {


            Assets.Scripts.Core.IStorable storable = null;

            bool autostore = false;

            if (sourceData != null && sourceData.EntitySource != null)
            {
                storable = sourceData.EntitySource.GetComponentByInterface<Assets.Scripts.Core.IStorable>();

                if (storable != null)
                {
                    // The distance is measured once, from the storable to the node's origin, and
                    // applies to the whole roll.
                    autostore = Vector3.Distance(storable.GetGameObject().transform.position, transform.position) < MaxAutocollectDistance;
                }
            }

            System.Collections.Generic.List<ItemInstance> list = LootCalculator.Instance.RollConfig(LootConfig);
            for (int i = 0; i < list.Count; i++)
            {
                if (storable != null && autostore)
                {
                    Singleton<GlobalItemManager>.Instance.GiveItem(list[i].Item, list[i].StackSize, storable);
                }
                else
                {
                    GlobalItemManager.SpawnWorldItemNice(list[i], transform.position + _centerOfMassPoint);
                }
            }
            Invoke("DestroyMe", 0.01f);
        }
    }

    public void DestroyMe()
    {
        // Destroys the nearest NetworkView among the ancestors, removing the whole networked
        // object.
        Singleton<HNetworkManager>.Instance.NetDestroy(transform.GetComponentInAncestors<uLink.NetworkView>());
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position + Vector3.up, "pickaxe.png");
    }
}
