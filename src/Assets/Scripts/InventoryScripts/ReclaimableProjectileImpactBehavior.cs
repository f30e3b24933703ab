/*
 * Decides what happens when an arrow-like projectile strikes something, on the server and on the
 * client, and reports through IsDone when it has finished. On the server, an impact alerts nearby
 * AI and applies the configured entity effects to the first creature touched. It lets the
 * projectile pass through hitboxes, and elsewhere spawns a world copy of ReclaimItem lodged at the
 * impact point and stops. On the client it only plays a material-dependent sound and dust puff.
 * _hasHit is shared by both impact paths and IsDone, and OnNetInstantiate re-arms damage and
 * sticking for the next flight.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

public class ReclaimableProjectileImpactBehavior : HurtMonoBehavior, IProjectileImpactBehavior
{

    public Assets.Scripts.Core.IItem ReclaimItem;

    public UnityEngine.Audio.AudioMixerGroup MixerChannel;

    /// <summary>
    /// A single instance is reused for every damaging impact; its fields are overwritten each time
    /// before the effects are applied.
    /// </summary>
    private readonly EntityEffectSourceData _effectSource = new EntityEffectSourceData();

    private bool _hasHit;

    private bool _damageEnabled;

    public float AudibleRange = 100f;

    public float ImpactForce = 10f;

    public float HitboxPenetrationAmount = 1f;

    public float TerrainPenetrationAmount = -1f;

    public IList<IEntityEffect> EntityEffects { get; set; }

    public bool SoftHit { get; set; }

    public void OnNetInstantiate()
    {
        _hasHit = false;
        _damageEnabled = true;
    }

    public Vector3 ImpactServer(HitInfo hit, Vector3 velocity, GameObject source)
    {
        // Once the projectile has lodged, any later impact reports it as stopped.
        if (_hasHit)
        {
            return Vector3.zero;
        }

        var impactPosition = hit.Point;
        var impactNormal = hit.Normal;

        var entityStatsComponent = hit.Transform.GetComponentInAncestors<EntityStats>();

        // Notify people potentially hit by the shot
        var charactersInRange = Singleton<EntityTracker>.Instance.GetNearestNeighboursUnsorted(impactPosition, AudibleRange);

        for (int i = 0; i < charactersInRange.Count; i ++ )
        {
            var perception = charactersInRange[i].GetGameObject().GetComponent<AIPerception>();
            if (perception != null)
            {
                perception.ForcePercieve(source);
                
            }
        }

        // If we register the damage done to an actual entity, notify
        if (entityStatsComponent != null)
        {
            // Effects run only for the first entity contact: _damageEnabled is cleared below
            // either way, so a later entity hit in the same flight applies nothing.
            if (_damageEnabled)
            {
                _effectSource.EntitySource = source;
                _effectSource.Location = impactPosition;
                _effectSource.Normal = impactNormal;
                _effectSource.HasLocation = true;
                _effectSource.Velocity = velocity.normalized*ImpactForce;
                _effectSource.Hitbox = hit.HitBox;

                // EntityEffects must be assigned before a damaging impact; each effect receives
                // the hitbox and a multiplier of 1.
                for (int i = 0; i < EntityEffects.Count; i ++ )
                {
                    EntityEffects[i].Apply(entityStatsComponent, _effectSource, _effectSource.Hitbox, 1);
                }

                // Headshots also play the ArrowHit sound through the shooter's
                // PlayerAudioManagerServer, when it has one, and a server headshot effect at the
                // hit point.
                if (hit.HitBox == EHitboxItem.Head)
                {
                    var audioManager = source.GetComponent<PlayerAudioManagerServer>();
                    if (audioManager != null)
                    {
                        audioManager.PlayGunshotServer(ESoundGroupType.ArrowHit);
                    }
                    Singleton<EffectManagerServer>.Instance.HeadShotServer(hit.Point, velocity);
                }

            }
            // Only trigger the damage for the first impact, don't generate it for intersections on dead bodies
            _damageEnabled = false;
            // Hitting a tracked hitbox returns the velocity unchanged, so the projectile keeps
            // flying through the body instead of lodging in it.
            if (hit.Collider != null && RefTrackedBehavior<HitboxIdentifier>.GetByTransform(hit.Collider.transform) != null)
            {
                return velocity;
            }
        }

        // Otherwise, lets get stuck in whatever we hit
        if (hit.Transform.gameObject.layer != 17)
        {
            // On layer 17 nothing is spawned and the velocity is returned unchanged. Elsewhere, a
            // kinematic Rigidbody on an object with a parent is replaced by the nearest Rigidbody
            // found from that parent upward.
            var rigidBody = hit.Transform.GetComponentInAncestors<Rigidbody>();
            if (rigidBody != null && hit.Transform.parent != null)
            {
                // Some items are weird, SetChildKinematic false doesn't render them dynamic
                if (rigidBody.isKinematic)
                {
                    rigidBody = hit.Transform.parent.GetComponentInAncestors<Rigidbody>();
                }

            }

            // The spawned item is kinematic when nothing dynamic was found, so it stays fixed in
            // static geometry.
            bool staticMesh = rigidBody == null || rigidBody.isKinematic;

            var adjustedVel = velocity.normalized;

            // With the default TerrainPenetrationAmount of -1, the item is placed back along the
            // flight direction. A hit at (0,0,5) flying along +Z gives (0,0,4) on static geometry
            // and (0,0,3) on a dynamic body, and the item faces the direction of travel.
            var worldItem = GlobalItemManager.SpawnWorldItem(new ItemInstance(ReclaimItem, 1), hit.Point + (velocity.normalized*TerrainPenetrationAmount*(staticMesh ? 1 : 2)),
                Vector3.zero, Quaternion.LookRotation(adjustedVel), null);
            

            // The spawned item must carry a Rigidbody. The low depenetration velocity limits how
            // fast it is pushed out if it starts inside a collider.
            rigidBody = worldItem.GetComponent<Rigidbody>();
            rigidBody.isKinematic = staticMesh;

            rigidBody.maxDepenetrationVelocity = 0.5f;

            velocity = Vector3.zero;

            // Zero velocity together with _hasHit makes IsDone true, which stops the server
            // projectile's ticks.
            _hasHit = true;
        }


        return velocity;
    }

    public Vector3 ImpactClient(HitInfo hit, Vector3 velocity, GameObject source)
    {
        if (_hasHit)
        {
            return Vector3.zero;
        }

        MaterialConfig component;

        EMaterialType impactType;

        // The material comes from a structure attachment first, then from a MaterialConfig above
        // the collider, and falls back to Dirt.
        var attachment = StructureManager.GetAttachment(hit);
            
        if (attachment != null)
        {
            impactType = attachment.Prefab.GetMaterialType();
        }
        else
        {
            component = hit.Collider.transform.GetComponentInAncestors<MaterialConfig>();
            if (component == null)
            {
                impactType = EMaterialType.Dirt;
            }
            else
            {
                impactType = component.Material;
            }   
        }

        Singleton<AudioClipManager>.Instance.PlayClipFromPool(Singleton<AudioClipManager>.Instance.GetMeleImpactSound(impactType, false), hit.Point, 1, MixerChannel);

        // The dust puff is aimed along the velocity mirrored about the surface normal.
        EffectManager.StandardPuff(impactType, hit.Point, Vector3.Reflect(velocity, hit.Normal));

        // A HitInfo built from a RaycastHit has HitBox None, so this only fires when the caller
        // set a hitbox; the object is then deactivated and returns zero velocity.
        if (hit.HitBox != EHitboxItem.None)
        {
            // Prevent entities from being double hit?
            _hasHit = true;
        }

        if (_hasHit)
        {
            gameObject.SetActive(false);
        }

        return _hasHit ? Vector3.zero: velocity;

       
    }

    public bool IsDone()
    {
        return _hasHit;
    }
}
