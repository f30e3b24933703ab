/*
 * Server side of a poison trap that fires once per enable, either through TriggerTrap or when its
 * own EntityStats reports death while it is not Invulnerable. Firing poisons the triggering entity
 * if that entity is within EffectDistance, spawns PrefabName at the trap position plus Offset with
 * SpawnRotation, and, if DestroyOnTrigger is set, network-destroys the trap after a randomised
 * delay.
 */
using System;
using System.Collections;
using uLink;
using UnityEngine;
using NetworkPlayer = uLink.NetworkPlayer;

public class PoisonTrapServer : HurtMonoBehavior, ITrap
{
    public float DestroyDelay = 0.5f;

    public bool DestroyOnTrigger = true;

    public bool Invulnerable;

    public Vector3 Offset;

    public float PoisonAmount = 15;
    public float EffectDistance = 3;

    public string PrefabName;

    public Vector3 SpawnRotation;

    public bool Triggered;

    private WaitForSeconds _destroyWaiter;

    private EntityStats _stats;

    private EntityEffectFluid _poisonEffect;

    public void TriggerTrap(Collider other)
    {
        // Triggered makes firing one-shot, so a death event that arrives after a collider trigger
        // does not spawn a second prefab.
        if (Triggered)
        {
            return;
        }
        Triggered = true;
        if (other != null)
        {
            EntityStats otherStats = other.transform.GetComponentInAncestors<EntityStats>();
            // Distance is measured from the victim's stats object, not the collider; with stats 4
            // m away and EffectDistance 3, the prefab still spawns but no toxin is applied.
            if (otherStats != null && Vector3.Distance(otherStats.transform.position, transform.position) < EffectDistance)
            {
                EntityEffectSourceData source = new EntityEffectSourceData
                {
                    EntitySource = gameObject,
                    HasLocation = true,
                    Location = transform.position
                };
                _poisonEffect.Apply(otherStats, source, EHitboxItem.None, 1f);
            }

        }
        Singleton<HNetworkManager>.Instance.NetInstantiate(NetworkPlayer.server, PrefabName, transform.position + Offset,
            Quaternion.Euler(SpawnRotation), GameManager.GetSceneTime());

        if (DestroyOnTrigger)
        {
            StartCoroutine(DelayedDestroy());
        }
    }

    void OnEnable()
    {
        Triggered = false;
    }

    private IEnumerator DelayedDestroy()
    {
        yield return _destroyWaiter;
        Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
    }


    void Awake()
    {
        // The wait is picked once per Awake, anywhere between 0 and DestroyDelay (0 to 0.5 s by
        // default), so traps fired together are removed at different moments.
        _destroyWaiter = new WaitForSeconds(DestroyDelay * UnityEngine.Random.value);
        _stats = GetComponent<EntityStats>();
        _stats.OnEventPublished += EntityStatsOnOnEventPublished;
        _poisonEffect = new EntityEffectFluid(EEntityFluidEffectType.Toxin, EEntityEffectFluidModifierType.AddValueWithMods, PoisonAmount, 0f, false, true, true, float.MinValue, float.MaxValue);
    }

    private void EntityStatsOnOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (eventData.EventType == EEntityEventType.Die && !Invulnerable)
        {
            TriggerTrap(sourceData.EntitySource.transform.GetComponentInAncestors<Collider>());
        }
    }

    void OnDestroy()
    {
        _stats.OnEventPublished -= EntityStatsOnOnEventPublished;
    }
}
