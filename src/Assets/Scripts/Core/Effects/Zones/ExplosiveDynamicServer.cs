/*
 * Runs a networked explosive on the server: it either counts down once armed or reacts to its
 * entity's death, then spawns a separate networked explosion object configured from Configuration.
 * Awake subscribes to the EntityStats events, and OnNetInstantiate resets the armed and exploded
 * state and arms at once when ArmOnStart is set. Update compares the armed deadline to the clock
 * each frame. Explode and ExplodeNoDestroy share _hasExploded so that Update does not fire a
 * second time.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

public class ExplosiveDynamicServer : HurtMonoBehavior, ITrap
{
    public ExplosionConfiguration Configuration;
    public float TimeTilExplosion = 30f;
    private float _explodeTime;

    public bool ArmOnStart;
    private HashSet<EntityStats> _affectedObjects;
    protected EntityStats EntityStats;
    public bool Invulnerable;
    public bool IsArmed { get; private set; }
    protected bool _hasExploded;

    private void Awake()
    {
        _affectedObjects = new HashSet<EntityStats>();
        EntityStats = GetComponent<EntityStats>();
        if (EntityStats)
        {
            EntityStats.OnEventPublished += EntityStatsOnOnEventPublished;
        }
    }

    private void EntityStatsOnOnEventPublished(EntityEventData eventData,
        EntityEffectSourceData sourceData)
    {
        if (eventData.EventType == EEntityEventType.Die && !Invulnerable)
        {
            // The delay falls between 0.2 and 0.5 seconds, so several explosives that die together
            // detonate at staggered moments.
            Invoke("Explode", 0.2f + Random.value*0.3f);
        }
    }

    public virtual void OnNetInstantiate()
    {
        _hasExploded = false;
        _affectedObjects.Clear();
        _affectedObjects.Add(EntityStats);
        IsArmed = false;
        if (ArmOnStart)
        {
            ArmServer();
        }
    }

    private void Update()
    {
        var time = Time.time;
        CustomUpdate(time);
        // For example, arming at time 100 with TimeTilExplosion 30 sets the deadline to 130, and
        // the first frame after 130 detonates.
        if (IsArmed && !_hasExploded)
        {
            if (_explodeTime < time)
            {
                Explode();
            }
        }
    }

    protected virtual void CustomUpdate(float time)
    {
    }

    protected void SetExplodeTime(float t)
    {
        _explodeTime = t;
    }

    protected void ArmServer()
    {
        IsArmed = true;
        SetExplodeTime(Time.time + TimeTilExplosion);
        // Removing the earlier buffered SyncArmed calls before buffering the new one means clients
        // that join later receive only the latest armed state.
        RemoveRPCsByName("SyncArmed");
        this.RPC("SyncArmed", uLink.RPCMode.OthersBuffered, IsArmed);
    }

    public void Explode()
    {
        ExplodeNoDestroy();
        Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
    }

    public void ExplodeNoDestroy()
    {
        var  instance = Singleton<HNetworkManager>.Instance.NetInstantiate(
            "ExplosionServer",
            transform.position + transform.rotation * Configuration.ExplosionOffset, 
            transform.rotation, 
            GameManager.GetSceneTime());
        var explosion = instance.GetComponentByInterface<IExplosion>();
        explosion.SetData(Configuration);
        explosion.Explode();
        // Once this is set, Update stops checking the deadline, even when this method is called
        // without destroying the object.
        _hasExploded = true;
    }

    private void OnDrawGizmosSelected()
    {
        // This is editor-only visualization of the blast radius and of the offset explosion point.
        Gizmos.DrawWireSphere(transform.position, Configuration.ExplosionRadius);
        Gizmos.DrawCube(transform.position + transform.rotation*Configuration.ExplosionOffset, Vector3.one*0.1f);
    }

    #region ITrap Members

    public void TriggerTrap(Collider other)
    {
        Explode();
    }

    #endregion
}
