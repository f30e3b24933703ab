/*
 * Turns mining events on this node's EntityStats into loot on the server, and destroys the node
 * shortly after it dies unless Indestructable. Mining value accumulates in _healthTillNextRoll.
 * Each roll of LootConfig is stored in the miner's IStorable when the miner is close enough and
 * accepts the item, and is otherwise dropped as a world item at the hit point.
 */
using Assets.Scripts.Core;
using UnityEngine;
using uLink;

public class ResourceNode : HurtMonoBehavior
{
    public bool RollPerHit = false;
    public float MineHealthPerRoll = 100.0f;

    public float MaxAutocollectDistance = 4f;

    public ELootConfig LootConfig;

    public bool Indestructable;

    private float _healthTillNextRoll;

    private EntityStats _stats;

    private void Start()
    {
        _stats = GetComponent<EntityStats>();
        _stats.OnEventPublished += _stats_OnEventPublished;
        // The counter starts at one full roll's worth of mining.
        _healthTillNextRoll = MineHealthPerRoll;
    }

    private void _stats_OnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (uLink.Network.isServer && eventData.EventType == EEntityEventType.Mined)
        {
            Vector3 location = (transform.position + Vector3.up * 3);
            Vector3 normal = Vector3.up;
            // Without source data the hit counts as -1 at a point three units above the node.
            float value = -1;
            GameObject entitySource = null;

            if (sourceData != null)
            {
                location = sourceData.Location;
                normal = sourceData.Normal;
                value = sourceData.Value;
                entitySource = sourceData.EntitySource;
            }

            _healthTillNextRoll += value;

            int spawnedCount = 0;
            if (RollPerHit)
            {
                GenerateItems(location, normal, ref spawnedCount, entitySource);
                _healthTillNextRoll += MineHealthPerRoll;
            }
            else
            {
                // Each deficit of MineHealthPerRoll yields one roll; e.g. with 100 per roll and
                // 100 banked, a -250 hit gives -150, rolls twice and ends at 50.
                while (_healthTillNextRoll < 0f)
                {
                    GenerateItems(location, normal, ref spawnedCount, entitySource);
                    _healthTillNextRoll += MineHealthPerRoll;
                }
            }
        }
        else if (uLink.Network.isServer && eventData.EventType == EEntityEventType.Die && !Indestructable)
        {
            Invoke("DestroyMe", 0.1f);
        }
    }

    private void GenerateItems(Vector3 position, Vector3 normal, ref int spawnedCount, GameObject sourceObject)
    {
        System.Collections.Generic.List<ItemInstance> list = LootCalculator.Instance.RollConfig(LootConfig);

        //Attempt to autostore
        Assets.Scripts.Core.IStorable storable = null;

        if (sourceObject != null)
        {
            storable = sourceObject.GetComponentByInterface<Assets.Scripts.Core.IStorable>();
        }

        for (int i = 0; i < list.Count; i++)
        {
            // Short-circuit order matters: distance is checked before GiveItemServer, so distant
            // miners never receive the item.
            if (storable == null || Vector3.Distance(storable.GetGameObject().transform.position, position) >= MaxAutocollectDistance || !storable.GiveItemServer(list[i], 0, int.MaxValue, false))
            {
                GlobalItemManager.SpawnWorldItemNice(list[i], position);
            }

            ++spawnedCount;
        }
    }

    public void DestroyMe()
    {
        Singleton<HNetworkManager>.Instance.NetDestroy(transform.GetComponentInAncestors<uLink.NetworkView>());
    }
}
