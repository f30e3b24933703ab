/*
 * When the entity on this object publishes a Die event, rolls the LootConfig loot table and spawns
 * each rolled item just off the rock, thrown outward.
 */
using System.Linq;
using UnityEngine;

public class ExplodableMiningRock : MonoBehaviour 
{
    public GameObject Effects;
    public LayerMask Mask;
    public ELootConfig LootConfig;
    private Collider _collider;

    void Awake()
    {
        var stats = GetComponent<EntityStats>();
        stats.OnEventPublished += StatsOnOnEventPublished;

        _collider = GetComponent<Collider>();
    }

    private void StatsOnOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (eventData.EventType == EEntityEventType.Die)
        {
            DoExplode();
        }
    }

    private void DoExplode()
    {
        var loot = LootCalculator.Instance.RollConfig(LootConfig).ToList();
        for (int i = 0; i < loot.Count; i++)
        {
            // Each component of Random.value lies in 0–1, so every direction points into the
            // positive x, y and z octant. Items spawn one unit out, with the third argument scaled
            // by a random factor up to ExplodeStrength.
            var direction = new Vector3(Random.value, Random.value, Random.value).normalized;
            GlobalItemManager.SpawnWorldItem(loot[i], transform.position + direction, direction * Random.value * ExplodeStrength);
        }
    }

    Vector3 GetDropLocation()
    {
        // Casts down from the position raised by the collider's world-space top y, over twice that
        // distance against Mask, and falls back to the object's own position on a miss.
        float boundary = _collider.bounds.max.y;
        RaycastHit info;
        if (!Physics.Raycast(transform.position + Vector3.up * boundary, Vector3.down, out info, boundary * 2f, Mask))
        {
            return transform.position;
        }
        return info.point;
    }

    public float ExplodeStrength = 10f;
}
