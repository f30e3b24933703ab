/*
 * Controls a raid drill's destruction through its stat events and the load balancer's slow
 * updates. Dead starts true and is cleared by NetworkStart, which SlowUpdater calls after network
 * instantiation. Die or Disassembled despawns the drill, drops its storage and destroys it right
 * away. Explode instead marks the drill as burning and starts a countdown that SlowUpdate
 * decreases; when it runs out, the drill spawns an explosion and destroys itself.
 */
using UnityEngine;

public class RaidDrillStatManager : SlowUpdater
{
    public bool Dead = true;
    public bool Exploding;
    public float ExplosionTime = 30f;
    private float _timeTilExplosion;
    private RaidDrillMachineServer _raidDrill;
    private EntityStats _stats;
    public ExplosionConfiguration ExplosionConfiguration;

    public void Awake()
    {
        _raidDrill = GetComponent<RaidDrillMachineServer>();
        _stats = GetComponent<EntityStats>();
        if (_stats == null)
        {
            Debug.LogError("Failed to find stats on item " + name, this);
            return;
        }

        _stats.OnEventPublished += StatsOnEventPublished;
    }

    public override void NetworkStart()
    {
        Dead = false;
        Exploding = false;
        // With the timer at float.MaxValue, it cannot reach zero before an Explode event sets it
        // to ExplosionTime.
        _timeTilExplosion = float.MaxValue;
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
            // Set first, so after any terminal event, even an Explode that only starts the
            // countdown, all later events are ignored.
            Dead = true;
            
            if (eventData.EventType == EEntityEventType.Disassembled || 
                eventData.EventType == EEntityEventType.Die)
            {
                _raidDrill.Despawn();
                Assets.Scripts.Core.IStorable storage = gameObject.GetComponentByInterface<Assets.Scripts.Core.IStorable>();
                if (storage != null)
                {
                    storage.DropAll();
                }
                HNetworkManager.Instance.NetDestroy(networkView);
            }

            if (eventData.EventType == EEntityEventType.Explode)
            {
                Exploding = true;
                _timeTilExplosion = ExplosionTime;
                // Burning is added only as a visible state; in the shown code, the countdown, not
                // this effect, decides when the drill explodes.
                _stats.AddBinaryEffect(EEntityBinaryEffectType.Burning, new SymptomaticEntityBinaryEffect(string.Empty, string.Empty));
            }
        }
    }

    public override float SlowUpdate(float tickSizes)
    {
        if (!Exploding)
        {
            return 0;
        }

        // The countdown is in whatever units the caller passes as tickSizes. With ExplosionTime 30
        // and ticks of 1, the explosion happens on the thirtieth update.
        _timeTilExplosion -= tickSizes;

        if (_timeTilExplosion <= 0)
        {
            // The spawn point is the drill's position plus ExplosionOffset rotated by the drill's
            // rotation, as in MachineStatManager.
            GameObject explosion = HNetworkManager.Instance.NetInstantiate("ExplosionServer",
                                                    transform.position + transform.rotation * ExplosionConfiguration.ExplosionOffset,
                                                          transform.rotation,
                                                          GameManager.GetSceneTime());
            IExplosion ex = explosion.GetComponentByInterface<IExplosion>();
            ex.SetData(ExplosionConfiguration);
            ex.Explode();
            HNetworkManager.Instance.NetDestroy(networkView);

            return 5;
        }

        return 0;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _stats.OnEventPublished -= StatsOnEventPublished;
    }
}
