/*
 * A server trap that, when first triggered, net-instantiates PrefabName at its position plus
 * Offset. If DestroyOnTrigger is set, it net-destroys itself after DestroyDelay seconds. Dying
 * also fires the trap unless Invulnerable is set.
 */
using Assets.Scripts.Core;
using System.Collections;
using uLink;
using UnityEngine;

public class SpawnerTrapServer : HurtMonoBehavior, ITrap
{
    public float DestroyDelay = 0.5f;
    public bool DestroyOnTrigger = true;
    public bool Invulnerable = false;
    public Vector3 Offset;
    public string PrefabName;
    public Vector3 SpawnRotation;
    public bool Triggered;

    private WaitForSeconds _destroyWaiter;
    private EntityStats _stats;

    public void TriggerTrap(Collider other)
    {
        // Triggered blocks repeat spawns while the delayed destroy is pending. OnEnable resets it.
        if (Triggered)
        {
            return;
        }
        Triggered = true;
        Singleton<HNetworkManager>.Instance.NetInstantiate(uLink.NetworkPlayer.server, PrefabName, transform.position + Offset, Quaternion.Euler(SpawnRotation), GameManager.GetSceneTime());
        if (DestroyOnTrigger)
        {
            StartCoroutine(DelayedDestroy());
        }
    }

    private void OnEnable()
    {
        Triggered = false;
    }

    private IEnumerator DelayedDestroy()
    {
        yield return _destroyWaiter;
        Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
    }

    private void Awake()
    {
        // The waiter is built once here, so later changes to DestroyDelay have no effect.
        _destroyWaiter = new WaitForSeconds(DestroyDelay);
        _stats = GetComponent<EntityStats>();
        _stats.OnEventPublished += EntityStatsOnOnEventPublished;
    }

    private void EntityStatsOnOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if(eventData.EventType == EEntityEventType.Die && !Invulnerable)
        {
            // Death supplies no collider, and TriggerTrap never reads its argument.
            TriggerTrap(null);
        }
    }

    private void OnDestroy()
    {
        _stats.OnEventPublished -= EntityStatsOnOnEventPublished;
    }
}
