/*
 * Lets a melee creature hit players inside a sphere placed in front of it in its own rotated
 * frame. BeginConstantAttack clears two shared lists, raises a flag and starts a coroutine. Each
 * frame, the coroutine calls AttackServer on the server or AttackClient elsewhere, until
 * EndConstantAttack lowers the flag or OnDead stops every coroutine. The lists record which
 * entities and velocity providers have been struck. As a result, one attack window damages or
 * pushes each of them at most once, though the sphere overlaps them on many frames. The server
 * applies the entity effects only to player entities. The client spawns impact puffs, fires the
 * attack animation trigger and pushes velocity providers on its own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MeleeCreatureAttackBehavior : NetworkEntityComponentBase, ICreatureAttackBehavior
{
    /// <summary>
    /// This offset is in local space and is rotated by the creature's rotation before use.
    /// </summary>
    public Vector3 AttackSpherePosition;
    public float AttackSphereRadius;
    private Transform _transform;
    private readonly EntityEffectSourceData _effectSource;
    public AudioMixerGroup MixerChannel;
    /// <summary>
    /// When false, the coroutine exits at once, so a constant attack does nothing.
    /// </summary>
    public bool DoConstantAttack = true;
    public float HitVelocity = 10;
    private EntityStats _myStats;

    private bool _constantAttack;
    /// <summary>
    /// Entities already struck in the current attack window; both the server and client paths add
    /// to it.
    /// </summary>
    private readonly List<EntityStats> _constantAttackStatsHit;
    private readonly List<IVelocityProvider> _constantAttackStatsVelocityHits;
    /// <summary>
    /// A push in local space, rotated into world space and given to each velocity provider the
    /// sphere touches.
    /// </summary>
    public Vector3 ImpactForceVector;
    private ICreatureAnimationInputs _creatureAnimationInputs;

    public MeleeCreatureAttackBehavior()
    {
        _effectSource = new EntityEffectSourceData();
        _constantAttackStatsHit = new List<EntityStats>();
        _constantAttackStatsVelocityHits = new List<IVelocityProvider>();
    }

    public void Awake()
    {
        _transform = transform;
        _myStats = GetComponent<EntityStats>();
        // Only AttackClient reads this, to fire the Attack trigger.
        _creatureAnimationInputs = gameObject.GetComponentByInterface<ICreatureAnimationInputs>();
    }

    public IEnumerator ConstantAttackRoutine()
    {
        if (!DoConstantAttack)
        {
            yield break;
        }

        // The loop yields one frame per pass, so the sphere is tested every frame while the flag
        // holds.
        while (_constantAttack)
        {
            if (uLink.Network.isServer)
            {
                AttackServer(transform.position, Vector3.zero);
            }
            else
            {
                AttackClient(transform.position, Vector3.zero);
            }
            yield return null;
        }
    }

    public void OnDead()
    {
        StopAllCoroutines();
    }

    protected override void NetworkStart()
    {
        // Resets the per-window state when the network entity starts, for instances that are
        // reused.
        _constantAttack = false;
        _constantAttackStatsHit.Clear();
        _constantAttackStatsVelocityHits.Clear();
    }
    public IList<IEntityEffect> EntityEffects { get; set; }
    
    public bool AttackServer(Vector3 target, Vector3 targetVelocity)
    {
        bool didHit = false;
        // For a creature at the origin turned 90° about Y, an offset of (0,1,2) rotates to
        // (2,1,0), which is the sphere centre.
        Vector3 localTarget = _transform.position + (_transform.rotation * AttackSpherePosition);
        Collider[] hits = Physics.OverlapSphere(localTarget, AttackSphereRadius);
        Vector3 force = (_transform.rotation * ImpactForceVector);

        // This is the shared list, not a copy, so entries added here persist across frames until
        // the next BeginConstantAttack.
        List<EntityStats> alreadyApplied = _constantAttackStatsHit;
        for (int i = 0; i < hits.Length; i++)
        {
            HitboxIdentifier hbt = RefTrackedBehavior<HitboxIdentifier>.GetByTransform(hits[i].transform);
            if (hbt != null)
            {
                EntityStats stat = hbt.Stats;
                // Self, entities already hit in this window, and entities without a
                // PlayerStatManager are skipped, so only players take damage here.
                if (stat != _myStats && !alreadyApplied.Contains(stat) && 
                    stat.GetComponent<PlayerStatManager>() != null)
                {
                    alreadyApplied.Add(stat);
                    Vector3 attackPoint = hits[i].ClosestPointOnBounds(localTarget);
                    // The offset from the sphere centre to the struck point, passed on as the
                    // effect normal.
                    Vector3 location = attackPoint - localTarget;

                    Vector3 forceAgainst = force;
                    // If ImpactForceVector is zero, the creature's forward direction is used so
                    // the effect velocity is not zero.
                    if (forceAgainst == Vector3.zero)
                    {
                        forceAgainst = _transform.forward;
                    }
                    ApplyEffects(stat, attackPoint, location, forceAgainst, hbt.Item);
                    didHit = true;
                }
            }

            // Velocity providers are pushed whether or not the collider belongs to an entity, once
            // each per window.
            IVelocityProvider velocity = hits[i].gameObject.GetComponentByInterface<IVelocityProvider>();
            if (velocity != null && !(_constantAttackStatsVelocityHits.Contains(velocity)))
            {
                velocity.ApplyForce(force);
                _constantAttackStatsVelocityHits.Add(velocity);
            }
        }
        // True only if at least one player was newly struck in this call.
        return didHit;
    }
    private void ApplyEffects(EntityStats stats, Vector3 location, Vector3 normal, Vector3 targetUnit, EHitboxItem hitbox)
    {
        _effectSource.EntitySource = gameObject;
        _effectSource.Location = location;
        _effectSource.Normal = normal;
        _effectSource.HasLocation = true;
        // For example, a unit forward direction with HitVelocity 10 gives an effect velocity of
        // length 10.
        _effectSource.Velocity = targetUnit * HitVelocity;
        _effectSource.Hitbox = hitbox;
        _effectSource.SourceDescriptionKey = Singleton<GameManager>.Instance.GetDescriptionKey(gameObject);

        for (var i = 0; i < EntityEffects.Count; i++)
        {
            // The creature's effects are always applied at full strength, with a modifier of 1.
            EntityEffects[i].Apply(stats, _effectSource, _effectSource.Hitbox, 1);
        }
    }

    public void AttackClient(Vector3 target, Vector3 targetVelocity, bool doAnimation = true)
    {
        Vector3 localTarget = _transform.position + (_transform.rotation * AttackSpherePosition);
        Collider[] hits = Physics.OverlapSphere(localTarget, AttackSphereRadius);
        Vector3 force = (_transform.rotation * ImpactForceVector);

        for (int i = 0; i < hits.Length; i++)
        {
            // Unlike the server path, this reads the hitbox from the collider's own transform. It
            // also takes stats from the ancestors and does not require a player, so any entity can
            // get a puff.
            HitboxIdentifier hbt = hits[i].transform.GetComponent<HitboxIdentifier>();
            if (hbt != null)
            {
                EntityStats stat = hbt.transform.GetComponentInAncestors<EntityStats>();
                if (_myStats != stat && !_constantAttackStatsHit.Contains(stat))
                {
                    _constantAttackStatsHit.Add(stat);
                    Vector3 attackPoint = hits[i].ClosestPointOnBounds(localTarget);
                    Vector3 location = attackPoint - localTarget;

                    MaterialConfig material = hbt.transform.GetComponentInAncestors<MaterialConfig>();
                    EMaterialType type = EMaterialType.Dirt;
                    if (material != null)
                    {
                        type = material.Material;
                    }
                    if (doAnimation)
                    {
                        // The trigger fires once for each newly struck entity, not once per frame.
                        _creatureAnimationInputs.SetTrigger("Attack");
                    }
                    EffectManager.StandardPuff(type, attackPoint, Vector3.Reflect((attackPoint - _transform.position) * HitVelocity, location));
                }
            }

            IVelocityProvider velocity = hits[i].gameObject.GetComponentByInterface<IVelocityProvider>();
            if (velocity != null && !(_constantAttackStatsVelocityHits.Contains(velocity)))
            {
                velocity.ApplyForce(force);
                _constantAttackStatsVelocityHits.Add(velocity);
            }
        }
    }

    public void BeginConstantAttack()
    {
        // Clearing both lists lets targets struck in an earlier window be hit again.
        _constantAttackStatsVelocityHits.Clear();
        _constantAttackStatsHit.Clear();
        _constantAttack = true;
        StartCoroutine(ConstantAttackRoutine());
    }

    public void PreAttack(Vector3 target, Vector3 targetVelocity)
    {

    }

    public void EndConstantAttack()
    {
        // The coroutine notices on its next frame and ends; no further attack call happens after
        // that check.
        _constantAttack = false;
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        // The editor draws the attack sphere and a line along the rotated impact force, using the
        // same offset maths as the attack methods.
        Vector3 localTarget = (transform.rotation * AttackSpherePosition);
        Gizmos.DrawWireSphere(transform.position + localTarget, AttackSphereRadius);
        Gizmos.DrawLine(transform.position + localTarget, transform.position + localTarget + (transform.rotation * ImpactForceVector));
    }

}
