/*
 * Makes a vine hurt players in two ways: those who walk into its trigger and those who damage it.
 * Awake subscribes to the object's own EntityStats events and builds one reusable damage effect
 * worth HitDamage. OnTriggerEnter and the Damaged event both route into DamageStats, which ignores
 * any object without a PlayerStatManager. OnNetInstantiate forwards itself to direct children and
 * hides the effect zone and the collider until OnRipe turns them on.
 */
using UnityEngine;

public class MedusaVineServer : HurtMonoBehavior
{

    public GameObject EffectZone;
    public float HitDamage = 10;

    private Collider _collider;
    private EntityStats _stats;
    private EntityEffectFluid _damageEffect;

    private void Awake()
    {
        _stats = GetComponent<EntityStats>();
        _stats.OnEventPublished += StatsOnOnEventPublished;
        // HitDamage is read only here in Awake, so changing it after Awake does not change the
        // damage dealt.
        _damageEffect = new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, HitDamage, 0f, false, true, true, float.MinValue, float.MaxValue);
        _collider = GetComponent<Collider>();
    }

    void OnNetInstantiate()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SendMessage("OnNetInstantiate", SendMessageOptions.DontRequireReceiver);
        }
        EffectZone.SetActive(false);
        _collider.enabled = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        DamageStats(other.gameObject);
    }

    private void StatsOnOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (eventData.EventType == EEntityEventType.Damaged)
        {
            // A damage event with no source object has nobody to hit back, so it is dropped.
            if (sourceData.EntitySource == null)
            {
                return;
            }
            DamageStats(sourceData.EntitySource);
        }
    }

    void DamageStats(GameObject go)
    {
        PlayerStatManager playerStats = go.GetComponent<PlayerStatManager>();
        if (playerStats == null)
        {
            return;
        }
        EntityStats stats = go.GetComponent<EntityStats>();
        if (stats == null)
        {
            Debug.LogError("MedusaVineServer: Found player stat manager but no entity stats!");
            return;
        }
        Debug.Log("Applying hitback");
        EntityEffectSourceData source = new EntityEffectSourceData
        {
            EntitySource = gameObject,
            HasLocation = true,
            Location = transform.position
        };
        _damageEffect.Apply(stats, source, EHitboxItem.None, 1f);
    }

    public void OnRipe()
    {
        EffectZone.SetActive(true);
        _collider.enabled = true;
    }
}
