/*
 * Simulates a projectile's flight on a client with a fixed time step. Launch, or RPCLaunch when
 * the server announces the shot, places the object and seeds the time accumulator, and Update
 * turns frame time into Tick calls. Each Tick applies gravity, sweeps a small sphere along the
 * path and hands contacts to the IProjectileImpactBehavior on the same object. When the local
 * player owns the shot, hitbox contacts are also reported to the server as ClaimHit RPCs.
 * OnNetInstantiate resets all flight state including ownership, so SetData has to come after it.
 * HitInfo copies a RaycastHit into the form impact behaviours take.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

/// <summary>
/// Client-side projectile. Simple simulates visuals only.
/// </summary>
public class NetworkEntityManagerProjectileClient : HurtMonoBehavior, IProjectile
{
    public Material DeniedMaterial;

    public Vector3 GravityVector = new Vector3(0, -30, 0);

    public float TimeToLive = 4f;

    private Transform _transform;
    public float DampingAmount = 0.01f;

    private bool _hasLaunched;

    private bool _isOwner = false;

    private Vector3 _clientPosition;
    private Vector3 _clientVelocity;
    private IProjectileImpactBehavior _impactBehavior;
    public float TimeStep = 0.016f;

    private int _ticksSinceLaunch = 0;
    private float _timeAccumulator;
    private GameObject _sourceEntity;

    private GameObject _gameObject;
    public float ArrowGlide;

    private float _maxLifeSpawn;
    private TrailRenderer _trail;
    private bool _trailEnabled;

    private MeshRenderer _mesh;

    private HashSet<Transform> _ignoreList = new HashSet<Transform>();

    private Vector3 _launchPosition = new Vector3();

    public void Awake()
    {
        _transform = transform;
        _gameObject = gameObject;
        _impactBehavior = this.GetComponentByInterface<IProjectileImpactBehavior>();
        // Keeps the inspector lifetime so that OnNetInstantiate can restore TimeToLive.
        _maxLifeSpawn = TimeToLive;
        _trail = GetComponentInChildren<TrailRenderer>();
        _mesh = GetComponentInChildren<MeshRenderer>();
    }

    public void OnNetInstantiate()
    {
        _sourceEntity = null;
        _isOwner = false;
        _clientPosition = Vector3.zero;
        _clientVelocity = Vector3.zero;
        TimeToLive = _maxLifeSpawn;
        _ticksSinceLaunch = 0;
        _timeAccumulator = 0;
        _launchPosition = Vector3.zero;
        _trailEnabled = false;
        if (_trail != null)
        {
            _trail.enabled = false;
        }

        if (_mesh != null)
        {
            _mesh.enabled = false;
        }

        _hasLaunched = false;
        _ignoreList.Clear();
    }

    public void Launch(Vector3 fromPosition, Quaternion initialRotation, Vector3 initialVelocity, GameObject source, bool isOwner = false, float initialTime = 0)
    {
        _launchPosition = fromPosition;
        _transform.position = _clientPosition = fromPosition;
        _clientVelocity = initialVelocity;
        _transform.rotation = initialRotation;
        gameObject.SetActive(true);
        _hasLaunched = true;
        // A positive initialTime makes the first Update run extra ticks to catch up with time that
        // has already passed.
        _timeAccumulator = initialTime;
        _ticksSinceLaunch = 0;
        _sourceEntity = source;
   }


	public void Update ()
    {
        if (!_hasLaunched)
        {
            return;
        }

        _timeAccumulator += Time.deltaTime;
        // Runs whole ticks until the accumulator is no longer positive, leaving it between
        // -TimeStep and 0. For example, 0.05 s carried in plus a 0.016 s frame gives 0.066, which
        // runs five ticks and leaves about -0.014 for the next frame.
        while (_timeAccumulator > 0)
        {
            Tick(TimeStep);
            _timeAccumulator -= TimeStep;
        }
	}

    public void Tick(float deltaTime)
    {
        _ticksSinceLaunch++;

        // The trail and mesh are shown from the fifth tick on, so they do not appear right at the
        // launch point.
        if (!_trailEnabled && _ticksSinceLaunch > 4)
        {
            _trailEnabled = true;
            if (_trail != null)
            {
                _trail.enabled = true;
            }
            if (_mesh != null)
            {
                _mesh.enabled = true;
            }
        }

        // Movement stops once the impact behaviour reports done, but the visuals above still
        // switch on.
        if (_impactBehavior.IsDone())
        {
            return;
        }

        // A nearly stationary projectile takes plain gravity. Otherwise gravity goes through
        // Mathfx.QuakeClip with the up axis of the flight direction and ArrowGlide.
        var clampedDir = _clientVelocity.sqrMagnitude < 0.1
            ? GravityVector
            : Mathfx.QuakeClip(GravityVector, Quaternion.LookRotation(_clientVelocity)*Vector3.up, ArrowGlide);

        _clientVelocity += clampedDir*deltaTime;
        // trackingDeltaTime scales the sweep length. Each pass sweeps from the current position,
        // and the loop ends when a pass finds nothing to hit or the scale reaches zero.
        var trackingDeltaTime = 1.0f;
        while (trackingDeltaTime > 0.0f)
        {
            var vel = _clientVelocity.magnitude;
            var direction = _clientVelocity/vel;
            var customLen = vel*deltaTime*trackingDeltaTime;

            // SphereCastAll returns hits in no set order, so the nearest valid one is picked by
            // distance.
            var hits = Physics.SphereCastAll(_transform.position, 0.05f, direction,
                customLen,
                (int)LayerMaskManager.WeaponHit);

            RaycastHit? nearestRay = null;
            var nearestDistance = float.MaxValue;
            HitboxIdentifier hitIdentifier = null;

            for (var i = 0; i < hits.Length; i++)
            {
                var currentHit = hits[i];
                var hitbox = currentHit.collider.transform.GetComponent<HitboxIdentifier>();
                // Skipped here are the shooter's own colliders, triggers that are not hitboxes,
                // and transforms already struck during this flight.
                if ((_sourceEntity != null && currentHit.transform.IsChildOf(_sourceEntity.transform)) || (hitbox == null && currentHit.collider.isTrigger) || _ignoreList.Contains(currentHit.transform))
                {
                    continue;
                }

                var currentDist = currentHit.distance;
                if (currentDist < nearestDistance)
                {
                    nearestRay = currentHit;
                    nearestDistance = currentDist;
                    hitIdentifier = hitbox;
                }
            }

            var curDeltaTime = 1.0f;
            if (nearestRay.HasValue)
            {
                if (_isOwner)
                {
                    if (hitIdentifier != null)
                    {
                        // The claim carries the previous tick index, the target entity's
                        // EntityTime, the hit point and the launch point; the server's ClaimHit
                        // uses these to rewind and verify the hit.
                        UnreliableRPC("ClaimHit", uLink.RPCMode.Server, hitIdentifier.NetworkView.viewID, hitIdentifier.Item,
                            _ticksSinceLaunch-1, hitIdentifier.NetworkView.GetComponent<NetworkEntityManagerBase>().EntityTime, nearestRay.Value.point, _launchPosition);
                    }
                }
                _clientPosition = nearestRay.Value.point;
                SetDirection(_clientVelocity.normalized);

                _transform.position = _clientPosition;
                _clientVelocity = _impactBehavior.ImpactClient(new HitInfo(nearestRay.Value), _clientVelocity, _sourceEntity);
                // The scale is multiplied by the share of the sweep travelled: a 2 m sweep
                // stopping at 0.5 m turns 1 into 0.25, and a hit at distance 0 ends the loop.
                trackingDeltaTime *= nearestDistance/customLen;
                // Ignoring the struck transform lets the next pass continue past it instead of
                // hitting it again.
                _ignoreList.Add(nearestRay.Value.transform);
            }
            else
            {
                _clientPosition += _clientVelocity*deltaTime*curDeltaTime;
                SetDirection(direction);

                _transform.position = _clientPosition;
                // Drag removes DampingAmount times deltaTime of the velocity on each tick with no
                // obstruction.
                _clientVelocity -= _clientVelocity*DampingAmount*deltaTime;
                break;
            }
        }
    }

    public IProjectileImpactBehavior GetImpactBehavior()
    {
        return _impactBehavior;
    }


    [uLink.RPC]
    void RPCLaunch(Vector3 fromPosition, Quaternion initialRotation, Vector3 initialVelocity, uLink.NetworkViewID owner, uLink.NetworkMessageInfo info )
    {
        // An owner that gets this before launching locally asks the server to resync instead of
        // launching from the server's data.
        if (_isOwner && !_hasLaunched)
        {
            UnreliableRPC("ResyncBullets", uLink.RPCMode.Server);
            return;
        }

        if (!_hasLaunched)
        {
            // A transit delay under one second is ignored. A larger one is fast-forwarded through
            // initialTime; for example, 1.5 s runs 94 ticks of 0.016 s on the first frame.
            var latency = (uLink.NetworkTime.serverTime - info.rawServerTimestamp) > 1 ? uLink.NetworkTime.serverTime - info.rawServerTimestamp : 0;
            // If the owner view cannot be found, the projectile launches with no source, so the
            // shooter filter in Tick does not apply.
            var netView = Singleton<HNetworkManager>.Instance.FindView(owner);
            GameObject source = null;
            if (netView != null)
            {
                source = netView.gameObject;
            }
            Launch(fromPosition, initialRotation, initialVelocity, source, false, (float)latency);
        }
    }


    [uLink.RPC]
    private void RPCDenied()
    {
        if (DeniedMaterial != null)
        {
        }
    }


    private void SetDirection(Vector3 direction)
    {
        
    }

    public GameObject GetGameObject()
    {
        return _gameObject;
    }

    /// <summary>
    /// Must be called after OnNetInstantiate, which clears both values; the owner flag gates the
    /// ClaimHit RPC in Tick.
    /// </summary>
    public void SetData(bool isOwner, GameObject source)
    {
        _isOwner = isOwner;
        _sourceEntity = source;
    }
}

public struct HitInfo  
{
    public int Layer;
    public int TriangleIndex;
    public Transform Transform;
    public Collider Collider;
    public Vector3 Normal;
    public Vector3 Point;
    public EHitboxItem HitBox;


    /// <summary>
    /// Chaining to this() zero-initialises every field first. Transform comes from
    /// RaycastHit.transform, which in Unity is the hit Rigidbody's transform when there is one,
    /// while Layer is read from the collider's own object.
    /// </summary>
    public HitInfo(RaycastHit hit) : this()
    {
        Transform = hit.transform;
        Collider = hit.collider;
        Normal = hit.normal;
        Point = hit.point;
        HitBox = EHitboxItem.None;
        TriangleIndex = hit.triangleIndex;
        Layer = hit.collider.gameObject.layer;
    }
}
