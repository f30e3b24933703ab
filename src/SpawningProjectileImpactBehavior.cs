/*
 * Handles a projectile's impact at most once per reset, using separate server and client paths
 * that share the _hasHit flag, which OnNetInstantiate and Initialize clear. The server path alerts
 * nearby AI, applies entity effects and hit sounds, net-destroys itself after a second, and can
 * net-spawn an object. The client path plays a material-based sound and puff, can spawn a local
 * object, and swaps trail particles for impact particles.
 */
using Assets.Scripts.Core;
using UnityEngine;

public class SpawningProjectileImpactBehavior : NetworkEntityComponentBase, IProjectileImpactBehavior
{


    /// <summary>
    /// Hides the base member of the same name; ImpactServer reads this field.
    /// </summary>
    public new bool SpawnOnServer = true;

    public ParticleSystem ImpactParticleSystem;
    public ParticleSystem TrailParticleEffect;

    public UnityEngine.Audio.AudioMixerGroup MixerChannel;

    private readonly EntityEffectSourceData _effectSource = new EntityEffectSourceData();

    private bool _hasHit;

    public string SpawnedObject;

    public bool SpawnOnClient;

    public bool AlignToHit;

    public Vector3 AlignmentUpVector;

	public override void OnNetInstantiate ()
	{
		base.OnNetInstantiate ();
        _hasHit = false;
	}

    public System.Collections.Generic.IList<IEntityEffect> EntityEffects { get; set; }
    public bool SoftHit { get; set; }

    public void Initialize()
    {
        _hasHit = false;

        if (TrailParticleEffect != null)
        {
            TrailParticleEffect.Emit(1);
        }
    }


    public Vector3 ImpactServer(HitInfo hit, Vector3 velocity, GameObject source)
    {
        // Any impact after the first returns zero at once, so effects apply only once until reset.
        if (_hasHit)
        {
            return Vector3.zero;
        }

        _hasHit = true;

        Vector3 pos = hit.Point;
        Vector3 normal = hit.Normal;
        HitboxIdentifier hitbox = hit.Transform.GetComponent<HitboxIdentifier>();

        var target = hit.Transform.GetComponentInAncestors<EntityStats>();

        // The search radius is half the speed; a velocity of magnitude 40 gives radius 20. Every
        // AIPerception found is forced to perceive the source.
        var perceptions = Singleton<EntityTracker>.Instance.GetNearestNeighboursUnsorted(pos, velocity.magnitude / 2f);
        for (int i = 0; i < perceptions.Count; i++)
        {
            AIPerception per = perceptions[i].GetGameObject().GetComponent<AIPerception>();
            if (per != null)
            {
                per.ForcePercieve(source);
            }
        }

        if (target != null)
        {
            _effectSource.EntitySource = source;
            _effectSource.Location = pos;
            _effectSource.Normal = normal;
            _effectSource.HasLocation = true;
            _effectSource.Velocity = velocity;
            // If there is no HitboxIdentifier, the body hitbox is used, and each effect is applied
            // at scale 1.
            _effectSource.Hitbox = hitbox == null ? EHitboxItem.Body : hitbox.Item;

            for (int j = 0; j < EntityEffects.Count; j++)
            {
                EntityEffects[j].Apply(target, _effectSource, _effectSource.Hitbox, 1f);
            }


            if (hitbox != null)
            {
                // Hit sounds need a hitbox: the shooter hears a soft or hard arrow hit depending
                // on SoftHit, and the target hears a plain arrow hit.
                PlayerAudioManagerServer audioManager = source.GetComponent<PlayerAudioManagerServer>();
                if (audioManager != null) audioManager.PlayGunshotServer(SoftHit ? ESoundGroupType.ArrowHitSoft : ESoundGroupType.ArrowHitHard);
                audioManager = target.GetComponent<PlayerAudioManagerServer>();
                if (audioManager != null) audioManager.PlayGunshotServer((ESoundGroupType.ArrowHit));
            }
        }


        // The network destroy happens one second later whether or not a target was hit.
        Invoke("DelayDestroy", 1f);

        if (SpawnOnServer)
        {
            // The object spawns at this projectile's position, not the hit point. It faces the hit
            // normal when AlignToHit is set, or world up otherwise, with AlignmentUpVector as the
            // up hint.
            Singleton<HNetworkManager>.Instance.NetInstantiate(SpawnedObject, transform.position, Quaternion.LookRotation(AlignToHit ? hit.Normal : Vector3.up, AlignmentUpVector), GameManager.GetSceneTime());
        }


        return Vector3.zero;
    }


    

    public Vector3 ImpactClient(HitInfo hit, Vector3 velocity, GameObject source)
    {
        if (_hasHit)
        {
            return Vector3.zero;
        }

        var attachmentInfo = StructureManager.GetAttachment(hit);

        EMaterialType material;
        

        // The material is taken from a structure attachment's prefab first, then from a
        // MaterialConfig on the collider's ancestors, and is dirt if neither exists.
        if (attachmentInfo != null)
        {
            material = attachmentInfo.Prefab.GetMaterialType();
        }
        else
        {
            MaterialConfig mat = hit.Collider.transform.GetComponentInAncestors<MaterialConfig>();

            if (mat == null)
            {
                material = EMaterialType.Dirt;
            }
            else
            {
                material = mat.Material;
            }
        }

        Singleton<AudioClipManager>.Instance.PlayClipFromPool(Singleton<AudioClipManager>.Instance.GetMeleImpactSound(material, false), hit.Point, 1f, MixerChannel);
        // The puff's direction is the velocity reflected about the surface normal.
        EffectManager.StandardPuff(material, hit.Point, Vector3.Reflect(velocity, hit.Normal));
    

        _hasHit = true;

        if (SpawnOnClient)
        {
            // The client loads SpawnedObject as a resource path and instantiates it locally, with
            // no network instantiate.
            GameObject spawnedObject = (GameObject)Resources.Load(SpawnedObject);
            Instantiate(spawnedObject, transform.position, Quaternion.LookRotation(AlignToHit ? hit.Normal : Vector3.up, AlignmentUpVector));
        }

        if (ImpactParticleSystem != null)
        {
            ImpactParticleSystem.Play(true);
        }

        if (TrailParticleEffect != null)
        {
            TrailParticleEffect.Stop(true);
        }

        return Vector3.zero;
    }

    public void DelayDestroy()
    {
        // Called by name through Invoke from ImpactServer.
        Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
    }

    public bool IsDone()
    {
        // True once either impact path has run since the last reset.
        return _hasHit;
    }


}
