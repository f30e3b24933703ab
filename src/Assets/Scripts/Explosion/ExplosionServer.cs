/*
 * Runs a server-side explosion as a coroutine. SetData stores the configuration and clears the
 * per-explosion sets, then Explode starts Scan. Scan pushes nearby rigidbodies, marches sphere
 * casts toward nearby layer-15 colliders and then along a shuffled set of unit-sphere directions,
 * and finally damages tracked creatures and traps that no ray reached. Each ray bounces off or
 * passes through what it hits, with damage scaled by the fraction of the radius travelled and
 * dampened per structure impact. A static raycast counter, reset in LateUpdate, spreads casts
 * across frames, and after a ten-second wait the object is network-destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ExplosionServer : HurtMonoBehavior, IExplosion
{
	/// <summary>
	/// Seconds Scan waits after finishing before network-destroying this object.
	/// </summary>
	private const float ExplosionDestroyWaitTime = 10f;
    /// <summary>
    /// Damage below this is skipped, both for ray hits and for the tracked-entity sweep.
    /// </summary>
    private const float MinimumDamageAmount = 0.0001f;
    /// <summary>
    /// The counter below is static, so all ExplosionServer instances share it; once it exceeds this
    /// budget, MarchRaycast waits a frame before casting again.
    /// </summary>
    private const int RaycastBudget = 10;
    /// <summary>
    /// Maximum number of hits one ray may process before it stops.
    /// </summary>
    private const int MaximumMarchLength = 4;
    private static int _currentFrameRaycastCount = 0;

	/// <summary>
	/// Direction counts for GenerateUnitSphere; with 20 and 20 it yields 1 + 19 * 20 + 1 = 382
	/// directions.
	/// </summary>
	public int LongRows = 20;
	public int LatRows = 20;
	/// <summary>
	/// Sphere-cast radius, also used to start each cast this far behind the origin.
	/// </summary>
	public float Radius = 0.3f;

	/// <summary>
	/// True from Explode until the tracked-entity sweep ends; a second Explode in that time only
	/// logs an error.
	/// </summary>
	public bool IsExploding;

	public Mesh CastMesh;

	/// <summary>
	/// Attachments already destroyed by this explosion, so each is recorded as destroyed only once.
	/// </summary>
	private readonly HashSet<AttachmentData> _destroyedDatas;
	/// <summary>
	/// Colliders whose entity reached zero health; later rays pass straight through them.
	/// </summary>
	private readonly HashSet<Collider> _destroyedMachines;
	/// <summary>
	/// Entities already reached by a ray; the final tracked-entity sweep skips them so they aren't
	/// damaged twice.
	/// </summary>
	private readonly HashSet<EntityStats> _ignoredEntityStats;
	/// <summary>
	/// Structures put into batch mode during this explosion; Scan ends batch mode on each one still
	/// active.
	/// </summary>
	private readonly HashSet<StructureManager> _batchedStructureManagers;
	/// <summary>
	/// Ensures each rigidbody gets the explosion impulse once, even when several of its colliders
	/// overlap the sphere.
	/// </summary>
	private readonly HashSet<Rigidbody> _explodedRigidbodies;

    private List<Transform> _explicitCastTransforms;

	private Coroutine _scanCoroutine;

	private WaitForSeconds _explosionDestroyWaiter;

	private ExplosionConfiguration _configuration;

	EntityEffectFluid _entityDamageEffect;

	EntityEffectSourceData _sourceData;

	/// <summary>
	/// Shared buffer for both overlap queries; results beyond its 100 slots are dropped.
	/// </summary>
	Collider[] _colliderCache; 

	/// <summary>
	/// Collections are allocated once and reused; SetData clears them between explosions.
	/// </summary>
	private ExplosionServer()
	{
		_destroyedMachines = new HashSet<Collider>();
		_batchedStructureManagers = new HashSet<StructureManager>();
		_ignoredEntityStats = new HashSet<EntityStats>();
        _explicitCastTransforms = new List<Transform>();
		_destroyedDatas = new HashSet<AttachmentData>();
		_explodedRigidbodies = new HashSet<Rigidbody>();
		_colliderCache = new Collider[100];
		_explosionDestroyWaiter = new WaitForSeconds(ExplosionDestroyWaitTime);
	}

	private void Awake()
	{
	    // Built once; ProcessHitStats applies it to each entity it damages, and RemoveHeatEffect
	    // takes it off later.
	    _heatEffect = new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 900f, 0, false, true, true, float.MinValue, float.MaxValue);
	}

	/// <summary>
	/// Must run before Explode, which reads _configuration; rebuilds the damage effect from the
	/// configuration's EntityDamage and empties every per-explosion set.
	/// </summary>
	public void SetData(ExplosionConfiguration configuration)
	{
		_configuration = configuration;
		_destroyedMachines.Clear();
		_batchedStructureManagers.Clear();
		_ignoredEntityStats.Clear();
        _explicitCastTransforms.Clear();
		_explodedRigidbodies.Clear();
		_destroyedDatas.Clear();

		_entityDamageEffect = new EntityEffectFluid(EEntityFluidEffectType.RadialDamageProxy, EEntityEffectFluidModifierType.AddValueWithMods, _configuration.EntityDamage, 0, false, true, true, float.MinValue, float.MaxValue);

	}

	public void Explode()
	{
		if (IsExploding)
		{
			Debug.LogError("Already scanning!");
			return;
		}

		// A previous Scan can still be in its ten-second wait with IsExploding false; stopping it
		// here cancels that pending NetDestroy.
		if (_scanCoroutine != null)
		{
			StopCoroutine(_scanCoroutine);
		}

		// Spawns a networked no-build sphere sized to the blast radius, with DelayedDestroy given
		// NoBuildTimer.
		if (_configuration.LeaveNoBuildZone)
		{
			var sphere = Singleton<HNetworkManager>.Instance.NetInstantiate("NoBuildSphere", transform.position, Quaternion.identity, GameManager.GetSceneTime());
			var zone = sphere.GetComponent<NoBuildZoneSphere>();
			if (zone != null)
			{
				zone.SetRadius(_configuration.ExplosionRadius);
				zone.DelayedDestroy(_configuration.NoBuildTimer);
			}
		}

		IsExploding = true;
	    // Resets the shared counter so this explosion starts with a full frame budget.
	    _currentFrameRaycastCount = 0;

		// Source info passed with every damage application, located at the blast centre.
		_sourceData = new EntityEffectSourceData
		{
			HasLocation = true,
			Location = transform.position,
			SourceDescriptionKey = "EntityStats/Sources/Explosives",
			Hitbox = EHitboxItem.None
		};

		// Start by casting the explosion against non-attached rigidbodies.
		_scanCoroutine = StartCoroutine(Scan());
	}

	IEnumerator Scan()
	{
		// Sends ExplodeScaled to the other peers with a tenth of the blast radius.
		RPC("ExplodeScaled", uLink.RPCMode.Others, _configuration.ExplosionRadius / 10);

		// Get the RBs first so we aren't testing them twice
		var rbCount = Physics.OverlapSphereNonAlloc(transform.position, _configuration.ExplosionRadius, _colliderCache, LayerMaskManager.Rigidbodies);
		// The impulse uses twice the blast radius as its force radius and an upwards modifier of
		// 2.
		for (var i = 0; i < rbCount; i++)
		{
			var rb = _colliderCache[i].attachedRigidbody;
			if (rb != null && !_explodedRigidbodies.Contains(rb))
			{
				rb.AddExplosionForce(_configuration.ExplosionRigidBodyForce, transform.position, _configuration.ExplosionRadius * 2, 2, ForceMode.Impulse);
				_explodedRigidbodies.Add(rb);
			}
		}

		// Waits one frame after the impulses before any casting starts.
		yield return null;

		var origin = transform.position;

		// First, get the nearby colliders and shoot straight at them
		var explicitCastCount = Physics.OverlapSphereNonAlloc(transform.position, _configuration.ExplosionRadius, _colliderCache, 1 << 15);
		for (var i = 0; i < explicitCastCount; i++)
		{
			// Aims one unit above each collider's transform position, not at its bounds.
			var direction = (_colliderCache[i].transform.position + Vector3.up - origin).normalized;
			var marcher = MarchRaycast(origin, direction, _configuration.ExplosionRadius);
			while (marcher.MoveNext())
			{
				yield return marcher.Current;
			}
		}

		// Directions are pulled lazily, so the sphere sweep can pause mid-way whenever a march
		// yields.
		var vertEnum = GenerateUnitSphere(LongRows, LatRows);
		while (vertEnum.MoveNext())
		{
			var direction = vertEnum.Current;
			var marcher = MarchRaycast(origin, direction, _configuration.ExplosionRadius);
			while (marcher.MoveNext())
			{
				yield return marcher.Current;
			}
		}

		// Sweeps tracked creatures and traps that no ray reached, using zero impacts and
		// straight-line distance: an entity 5 units away in a 10-unit blast takes DamageFalloff at
		// 0.5.
		var otherTrackedEntities = Singleton<EntityTracker>.Instance.GetNearestNeighboursUnsorted(transform.position, _configuration.ExplosionRadius);
		for (var i = 0; i < otherTrackedEntities.Count; i++)
		{
			var otherTrackedEntity = otherTrackedEntities[i];
			var stats = otherTrackedEntity.GetEntityStats();
			if (_ignoredEntityStats.Contains(stats))
			{
				continue;
			}
			var tags = otherTrackedEntity.GetTags();
			if(tags != null)
			{
				if(tags.Contains(ETrackedObject.Creature) || tags.Contains(ETrackedObject.Trap))
				{
					var damageAmount = GetNormalizedDamageAmount(0, Mathf.Clamp01(Vector3.Distance(stats.transform.position, transform.position) / _configuration.ExplosionRadius));
					if (damageAmount < MinimumDamageAmount)
					{
						continue;
					}
					_entityDamageEffect.Apply(stats, _sourceData, EHitboxItem.None, -damageAmount);
				}
			}

		}

		// Cleared before the destroy wait, so Explode can run again during that wait.
		IsExploding = false;

		// Ends batch mode only on structures still active; destroyed or disabled ones are skipped.
		var structureEnum = _batchedStructureManagers.GetEnumerator();
		while (structureEnum.MoveNext())
		{
			var structure = structureEnum.Current;
			if (structure != null && structure.isActiveAndEnabled)
			{
				structure.EndBatchMode(true);
			}
		}

		yield return _explosionDestroyWaiter;

		Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
		_scanCoroutine = null;
	}

    /// <summary>
    /// Helper method to move along the direction of the explosion and raycast
    /// </summary>
    private IEnumerator MarchRaycast(Vector3 origin, Vector3 direction, float totalDistance)
	{
		// Each pass sphere-casts from the last hit point for the distance left, and ProcessHit
		// decides whether the ray goes on and may reflect its direction. Example: over a 10-unit
		// radius, a first hit at 3 gives normalised distance 0.3 and leaves 7; a second hit 2
		// further gives 0.5.
		var layerMask = LayerMaskManager.Explosions;

		var hitCount = 0;
        var castLimit = 0;
		var currentDistance = totalDistance;
	    var distanceTravelled = 0f;

        // Offset by radius so we can start the raycast inside small colliders
        Vector3 castOrigin = origin - direction * Radius;

        // Stops when the distance runs out, after four hits, when nothing is hit, or when
        // ProcessHit returns false.
        while (currentDistance > 0f && castLimit < MaximumMarchLength)
		{
		    // When over budget, the march waits for the next frame; LateUpdate zeroes the shared
		    // counter.
		    if (_currentFrameRaycastCount > RaycastBudget)
		    {
		        yield return null;
		    }

            _currentFrameRaycastCount++;

			RaycastHit hit;
			if (Physics.SphereCast(castOrigin, Radius, direction, out hit, currentDistance, layerMask, QueryTriggerInteraction.Collide))
			{
				// The next cast starts from this hit point, reached along the pre-reflection
				// direction, then heads along whatever direction ProcessHit left.
				var newOrigin = castOrigin + direction * hit.distance;
                Debug.DrawLine(castOrigin, newOrigin, Color.yellow, 30f);

                // Travel is measured from the offset start, so the normalised distance includes
                // the Radius offset.
                distanceTravelled += hit.distance;
			    castLimit++;

				bool skipFrame;
				if (!ProcessHit(hit, ref hitCount, ref direction, distanceTravelled / totalDistance, out skipFrame))
				{
					// Even when the ray stops, a requested frame skip is still honoured before
					// ending.
					if (skipFrame)
					{
						yield return null;
					}
					yield break;
				}
				if (skipFrame)
				{
					yield return null;
				}

                castOrigin = newOrigin;
                currentDistance -= hit.distance;
            }
			else
			{
				Debug.DrawLine(castOrigin, castOrigin + (direction * currentDistance), Color.grey, 30f);
				break;
			}
		}
	}

    /// <summary>
    /// Heat applied by ProcessHitStats is removed eight seconds later through this timer.
    /// </summary>
    readonly WaitForSeconds _heatEffectTimer = new WaitForSeconds(8f);

    EntityEffectFluid _heatEffect;

    IEnumerator RemoveHeatEffect(EntityStats stats)
    {
        yield return _heatEffectTimer;
        _heatEffect.Remove(stats, EHitboxItem.None);
    }

    /// <summary>
    /// Returns true to keep marching and false to end the ray; skipFrame asks the march to wait a
    /// frame after the hit. Layers 21 and 27 reflect the ray, 22 goes to structure handling, and
    /// 15, 16, 29 and 0 go to entity handling. Any other layer logs an error and ends the ray.
    /// </summary>
    private bool ProcessHit(RaycastHit raycastHit, ref int impactCount, ref Vector3 direction, float normalisedTotalDistance, out bool skipFrame)
    {
        skipFrame = false;

        // A collider already killed by this explosion lets the ray pass straight on.
        if (_destroyedMachines.Contains(raycastHit.collider))
        {
            return true;
        }
        switch (raycastHit.transform.gameObject.layer)
        {
            case 21:
            case 27:
                direction = Vector3.Reflect(direction, raycastHit.normal);
                return true;
            case 22:
                return ProcessHitStructure(raycastHit, ref impactCount, ref direction, normalisedTotalDistance, ref skipFrame);

            case 15:
            case 16:
            case 29:
            case 0:
                skipFrame = true;
                return ProcessHitStats(raycastHit, impactCount, ref direction, normalisedTotalDistance);

            default:
                Debug.LogError("Unknown hit on ExplosionServer? Layer was " + raycastHit.transform.gameObject.layer);
                return false;
        }
    }

    /// <summary>
    /// Looks up EntityStats on the hit transform, then its parent, then any ancestor; without one,
    /// the ray ends. The ray continues only when this hit brings health to zero or below, so a
    /// living entity absorbs it.
    /// </summary>
    private bool ProcessHitStats(RaycastHit raycastHit, int hitCount, ref Vector3 direction, float normalisedTotalDistance)
    {
        var entityStats = RefTrackedBehavior<EntityStats>.GetByTransform(raycastHit.transform);
        if (entityStats == null && raycastHit.transform.parent != null)
        {
            entityStats = RefTrackedBehavior<EntityStats>.GetByTransform(raycastHit.transform.parent);
        }
        if (entityStats == null)
        {
            entityStats = raycastHit.collider.GetComponentInParent<EntityStats>();
        }
        if (entityStats == null)
        {
            return false;
        }

        // Recorded before the damage check, so the final sweep skips this entity even when the
        // ray's damage was too small.
        _ignoredEntityStats.Add(entityStats);

        var damageAmount = GetNormalizedDamageAmount(hitCount, normalisedTotalDistance);
        if (damageAmount < MinimumDamageAmount)
        {
            return false;
        }
        // Heat strength follows DamageFalloff without impact dampening.
        _heatEffect.Apply(entityStats, EHitboxItem.None, _configuration.DamageFalloff.Evaluate(normalisedTotalDistance));
        StartCoroutine(RemoveHeatEffect(entityStats));
        _entityDamageEffect.Apply(entityStats, _sourceData, EHitboxItem.None, -damageAmount);

        var healthValue = entityStats.GetFluidEffect(EEntityFluidEffectType.Health).GetValue();
        if (healthValue <= 0)
        {
            _destroyedMachines.Add(raycastHit.collider);
            return true;
        }
        return false;
    }

	/// <summary>
	/// Damages the hit structure attachment inside that structure's batch mode. It ends the ray
	/// only when no attachment is found, reflecting the ray off surviving attachments and letting
	/// it pass through destroyed ones.
	/// </summary>
	private bool ProcessHitStructure(RaycastHit raycastHit,ref int impactCount, ref Vector3 direction, float normalisedTotalDistance, ref bool skipFrame)
	{
		// With no structure damage configured, structures just reflect the ray.
		if (_configuration.StructureDamage <= 0f)
		{
			direction = Vector3.Reflect(direction, raycastHit.normal);
			return true;
		}

		var handle = StructureManager.GetAttachment(new HitInfo(raycastHit));
		if (handle == null)
		{
			return false;
		}

		var structure = (StructureManagerServer)handle.Structure;

		// An attachment already at zero health is recorded once UpdateAttachmentServer succeeds on
		// it; the ray continues through it either way.
		if (handle.Properties.Health <= 0)
		{
			if (!_destroyedDatas.Contains(handle))
			{
				// Processing something that has already been zeroed
				var successfulDestroy = structure.UpdateAttachmentServer(handle);
				if (successfulDestroy)
				{
					_destroyedDatas.Add(handle);		
					structure.ForceColliderUpdate();
					skipFrame = true;
				}
				else
				{
                    // This should be impossible...
					Debug.LogError("This should be impossible");
				}
				
			}
			return true;
		}

		// Add returns true only on first sight, so batch mode begins once per structure.
		var b = _batchedStructureManagers.Add(handle.Structure);
		if (b)
		{
		    structure.BeginBatchMode(true);
		}

		// impactCount is the number of structures this ray has already damaged, which dampens
		// later hits.
		var damageAmount = GetNormalizedDamageAmount(impactCount, normalisedTotalDistance) * _configuration.StructureDamage;
		handle.DoDamage(damageAmount, 1f);
		// A true result is treated as the attachment being destroyed.
		if (structure.UpdateAttachmentServer(handle))
		{
			_destroyedDatas.Add(handle);
			structure.ForceColliderUpdate();
			skipFrame = true;
		}

		impactCount++;
		if (handle.Properties.Health > 0)
		{
			direction = Vector3.Reflect(direction, raycastHit.normal);
		}
		return true;
	}

	/// <summary>
	/// DamageFalloff at the normalised distance, multiplied by ImpactDampenAmount once per prior
	/// impact; falloff 0.8, dampen 0.5 and two impacts give 0.8 * 0.5 * 0.5 = 0.2.
	/// </summary>
	private float GetNormalizedDamageAmount(int hitCount, float normalisedTotalDistance)
	{
		var damageAmount = _configuration.DamageFalloff.Evaluate(normalisedTotalDistance);
		for (var i = 0; i < hitCount; i++)
		{
			damageAmount *= _configuration.ImpactDampenAmount;
		}
		return damageAmount;
	}

    /// <summary>
    /// Runs every frame on each instance, and any instance zeroes the shared static counter.
    /// </summary>
    public void LateUpdate()
    {
        _currentFrameRaycastCount = 0;
    }

	/// <summary>
	/// Yields the up pole, then nbLat - 1 rings at polar angles π(lat + 1)/(nbLat + 1), then the
	/// down pole. Rings are taken in random order and each ring's longitudes are shuffled, so
	/// casting, which pauses whenever the budget runs out, doesn't sweep the sphere pole to pole.
	/// </summary>
	public IEnumerator<Vector3> GenerateUnitSphere(int nbLong, int nbLat)
	{
		float radius = 1.0f;
		var _pi = Mathf.PI;
		var _2pi = _pi * 2f;

		yield return (Vector3.up * radius).normalized;
		var latValues = Enumerable.Range(0, nbLat - 1).OrderBy(x => UnityEngine.Random.value);

		foreach (var lat in latValues)
		{
			// With nbLat 20, lat runs from 0 to 18, giving angles from π/21 to 19π/21.
			var a1 = _pi * (lat + 1) / (nbLat + 1);
			var sin1 = Mathf.Sin(a1);
			var cos1 = Mathf.Cos(a1);

			var longValues = Enumerable.Range(0, nbLong).OrderBy(x => UnityEngine.Random.value);
			foreach (var lon in longValues)
			{
				var a2 = _2pi * (lon == nbLong ? 0 : lon) / nbLong;
				var sin2 = Mathf.Sin(a2);
				var cos2 = Mathf.Cos(a2);

				yield return (new Vector3(sin1 * cos2, cos1, sin1 * sin2) * radius).normalized;
			}
		}
		yield return (Vector3.up * -radius).normalized;
	}
}
