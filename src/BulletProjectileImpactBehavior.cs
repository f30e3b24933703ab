/*
 * Resolves one bullet impact on the server and on the client, and is reset by OnNetInstantiate
 * each time the bullet is spawned. The two impact methods share _hasHit, which makes the first
 * call return and every later call return zero at once; IsDone reports the same flag. ImpactServer
 * alerts nearby AI to the shooter and applies the entity effects to any EntityStats above the hit
 * transform. ImpactClient picks a surface material, plays sound and a puff, and hides the visual
 * child.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class BulletProjectileImpactBehavior : HurtMonoBehavior, IProjectileImpactBehavior
{
    public AudioMixerGroup MixerChannel;
    public GameObject VisualGameObjectChild;
    public float AudibleRange = 100;

    public float ImpactForce = 10;
    public bool PlayImpacts = true;

    /// <summary>
    /// Built once in the constructor and overwritten on each impact, so a hit fills in fields
    /// instead of allocating a new source object.
    /// </summary>
    private readonly EntityEffectSourceData _effectSource;
    public IList<IEntityEffect> EntityEffects { get; set; }
    public bool SoftHit { get; set; }

    private bool _hasHit;
    private float _damageModifier;
    public BulletProjectileImpactBehavior()
    {
        //Allocations SUCK
        _effectSource = new EntityEffectSourceData();
    }

    public void OnNetInstantiate()
    {
        // Clears the single-hit guard and restores full strength, so a reused instance can hit
        // again and its visuals show again.
        _hasHit = false;
        _damageModifier = 1;
        if (VisualGameObjectChild != null)
        {
            VisualGameObjectChild.SetActive(true);
        }
    }

    public Vector3 ImpactServer(HitInfo hit, Vector3 velocity, GameObject source)
    {
        if (_hasHit)
        {
            return Vector3.zero;
        }
                
        Vector3 localHit = hit.Point;
        Vector3 localNormal = hit.Normal;
        EntityStats localStats = hit.Transform.GetComponentInAncestors<EntityStats>();
        
        // This is true only while the modifier is still at its full value of 1, before any hit has
        // reduced it.
        if (_damageModifier > 0.9f)
        {
            // Each tracked object within AudibleRange (100 by default) that has an AIPerception is
            // made to perceive the shooter, even when the hit lands on scenery.
            List<ITrackedObject> neighbours = EntityTracker.Instance.GetNearestNeighboursUnsorted(localHit, AudibleRange);
            for (int i = 0; i < neighbours.Count; ++i)
            {
                AIPerception ai = neighbours[i].GetGameObject().GetComponent<AIPerception>();
                if (ai != null)
                {
                    ai.ForcePercieve(source);
                }
            }
        }
        
        if (localStats != null)
        {
            _effectSource.EntitySource = source;
            _effectSource.Location = localHit;
            _effectSource.Normal = localNormal;
            _effectSource.HasLocation = true;
            // Only the direction of travel is kept, and its length is set to ImpactForce, so a
            // velocity of (0,0,50) with ImpactForce 10 gives (0,0,10) whatever the bullet's speed.
            _effectSource.Velocity = velocity.normalized * ImpactForce;
            _effectSource.Hitbox = hit.HitBox;
            
            // EntityEffects has no default here, so it must be assigned before an impact reaches
            // an entity.
            for (var i = 0; i < EntityEffects.Count; i++)
            {
                EntityEffects[i].Apply(localStats, _effectSource, _effectSource.Hitbox, _damageModifier);
            }
                        
            // Scales strength to 70%, so 1 becomes 0.7.
            _damageModifier *= .7f;
            // Headshots play the ArrowHit sound through the shooter's PlayerAudioManagerServer, if
            // the shooter has one, and always raise the server headshot effect at the hit point.
            if (hit.HitBox == EHitboxItem.Head)
            {
                PlayerAudioManagerServer playerAudioManagerServer = source.GetComponent<PlayerAudioManagerServer>();
                if (playerAudioManagerServer != null)
                {
                    playerAudioManagerServer.PlayGunshotServer(ESoundGroupType.ArrowHit);
                }
                Singleton<EffectManagerServer>.Instance.HeadShotServer(hit.Point, velocity);
            }
        }
        else
        {
            // Anything without EntityStats drops the strength to zero.
            _damageModifier = 0;
        }

        _hasHit = true;
        return Vector3.zero;
    }

    public Vector3 ImpactClient(HitInfo hit, Vector3 velocity, GameObject source)
    {
        if (_hasHit)
        {
            return Vector3.zero;
        }

        EMaterialType material;
        // A structure attachment's prefab material takes priority. Otherwise the collider's
        // ancestors are searched for a MaterialConfig, and Dirt is used when none is found.
        AttachmentData attach = StructureManager.GetAttachment(hit);
        if (attach != null)
        {
            StaticConstructionAttachment prefab = attach.Prefab;
            material = prefab.GetMaterialType();
        }
        else
        {
            MaterialConfig materialObject = ((Transform) hit.Collider.transform).GetComponentInAncestors<MaterialConfig>();
            if (materialObject == null)
            {
                material = EMaterialType.Dirt;
            }
            else
            {
                material = materialObject.Material;
            }
        }

        if (PlayImpacts)
        {
            Singleton<AudioClipManager>.Instance.PlayClipFromPool(
                Singleton<AudioClipManager>.Instance.GetMeleImpactSound(material, false), hit.Point, 1f, this.MixerChannel);
        }

        // The puff is aimed along the incoming velocity reflected about the surface normal.
        EffectManager.StandardPuff(material, hit.Point, Vector3.Reflect(velocity, hit.Normal));

        // Flesh keeps 70% of the strength, and any other material sets it to zero.
        if (material == EMaterialType.Flesh)
        {
            _damageModifier *= .7f;
        }
        else
        {
            _damageModifier = 0;
        }
        
        _hasHit = true;

        //Hide visuals
        if (_hasHit && VisualGameObjectChild != null)
        {
            // Hides the bullet body once it has hit; OnNetInstantiate shows it again.
            VisualGameObjectChild.SetActive(false);
        }
        return Vector3.zero;
    }

    public bool IsDone()
    {
        return _hasHit;
    }
}
