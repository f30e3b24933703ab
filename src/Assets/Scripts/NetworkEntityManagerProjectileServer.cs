/*
 * Runs the authoritative flight of a projectile on the server, using the same fixed-step gravity
 * and sweep as the client, and destroys it over the network once TimeToLive runs out. Launch
 * announces the shot to other peers, alerts nearby AI and starts the ticks driven by Update.
 * Contacts without a hitbox go straight to the impact behaviour through TriggerImpact, and so does
 * every contact when the shooter's view is the server's own. For other shooters, hitbox contacts
 * wait for a ClaimHit RPC, which rewinds the projectile to the claimed tick and checks the
 * target's hitbox history. Claims that arrive before Launch are stored, and Launch replays them.
 */
using System.Collections.Generic;
using UnityEngine;

public class NetworkEntityManagerProjectileServer : HurtMonoBehavior, IProjectile
{
    public bool LongLivingProjectile = false;

    public Vector3 GravityVector = new Vector3(0, -30, 0);

    public float TimeToLive = 10f;

    public float DampingAmount = 0.01f;

    public float TimeStep = 0.016f;

    public float ArrowGlide;

    private HashSet<Collider> _ignoredColliders;

    public float AudibleRange = 100f;

    private GameObject _sourceEntity;

    private Transform _transform;
    private Vector3 _currentVelocity;
    private bool _hasLaunched;
    private IProjectileImpactBehavior _impactBehavior;
    private float _maxLifeSpan;

    private int _ticksSinceLaunch;
    private float _timeAccumulator;
    /// <summary>
    /// These fields are filled by a ClaimHit that arrives before Launch; a hitbox other than None
    /// marks a pending claim.
    /// </summary>
    private int _preClaimedHitTime;
    private uLink.NetworkViewID _preClaimedTargetId;
    private int _preClaimedTargetHitTime;
    private EHitboxItem _preClaimedHitBox = EHitboxItem.None;

    /// <summary>
    /// Set by Launch. It is true when the shooter's NetworkView is not owned here, and hitbox
    /// contacts are then resolved only through ClaimHit.
    /// </summary>
    private bool _requireHitClaim = true;

    private Vector3 _preclaimedHitPosition;

    private Vector3 _preclaimedLaunchPosition;

    public void Awake()
    {
        _ignoredColliders = new HashSet<Collider>();
        _impactBehavior = this.GetComponentByInterface<IProjectileImpactBehavior>();
        _transform = transform;
        _maxLifeSpan = TimeToLive;
    }

    protected void OnNetInstantiate()
    {
        _sourceEntity = null;
        _currentVelocity = Vector3.zero;
        _hasLaunched = false;
        TimeToLive = _maxLifeSpan;
        _ticksSinceLaunch = 0;
        _timeAccumulator = 0;
        _preClaimedHitBox = EHitboxItem.None;
        _preClaimedHitTime = 0;
        _preClaimedTargetId = new uLink.NetworkViewID();
        _preclaimedHitPosition = Vector3.zero;
        _requireHitClaim = true;
        _preclaimedLaunchPosition = Vector3.zero;
        _ignoredColliders.Clear();
    }

    /// <summary>
    /// Assumes that the projectile has already been instantiated on the clients side.
    /// </summary>
    public void Launch(Vector3 fromPosition, Quaternion initialRotation, Vector3 initialVelocity, GameObject source, bool isOwner = false, float initialTime = 0)
    {
        if (LongLivingProjectile)
        {
            // Long-living projectiles use a buffered RPC so that peers joining later still get the
            // launch; others use a one-off unreliable send. Either way the source must carry a
            // NetworkView.
            this.RPC("RPCLaunch", uLink.RPCMode.OthersBuffered, fromPosition, initialRotation, initialVelocity, source.GetComponent<uLink.NetworkView>().networkView.viewID);
        }
        else
        {
            UnreliableRPC("RPCLaunch", uLink.RPCMode.Others, fromPosition, initialRotation, initialVelocity, source.GetComponent<uLink.NetworkView>().networkView.viewID);
        }
        
        var charactersInRange = Singleton<EntityTracker>.Instance.GetNearestNeighboursUnsorted(fromPosition, AudibleRange);

        for (int i = 0; i < charactersInRange.Count; i++)
        {
            var perception = charactersInRange[i].GetGameObject().GetComponent<AIPerception>();
            if (perception != null)
            {
                perception.ForcePercieve(source);

            }
        }

        _requireHitClaim = !source.GetComponent<uLink.NetworkView>().isMine;

        _sourceEntity = source;
        _transform.position = fromPosition;
        _currentVelocity = initialVelocity;
        _transform.rotation = initialRotation;

        gameObject.SetActive(true);
        _hasLaunched = true;
        _ticksSinceLaunch = 0;

        // A claim that arrived before launch is replayed now that position and velocity are set.
        if (_preClaimedHitBox != EHitboxItem.None)
        {
            ClaimHit(_preClaimedTargetId, _preClaimedHitBox, _preClaimedHitTime, _preClaimedTargetHitTime, _preclaimedHitPosition, _preclaimedLaunchPosition);
        }
    }

    public IProjectileImpactBehavior GetImpactBehavior()
    {
        return _impactBehavior;
    }

    public void Update()
    {
        if (!_hasLaunched)
        {
            return;
        }

        _timeAccumulator += Time.deltaTime;
        // Ticks stop once TimeToLive is negative, and by then Tick has destroyed the object.
        while (_timeAccumulator > 0 && TimeToLive >=0)
        {
            Tick(TimeStep);
            
            _timeAccumulator -= TimeStep;
        }
    }

    /// <summary>
    /// Steps back one tick: it moves against the current velocity, takes off one step of
    /// GravityVector and decrements the tick count. ClaimHit calls it repeatedly to reach a claimed
    /// tick.
    /// </summary>
    private void Rewind(float deltaTime)
    {
        _transform.position -= (_currentVelocity*deltaTime);
        TimeToLive -= deltaTime;
        _currentVelocity -= GravityVector*deltaTime;
        _ticksSinceLaunch--;
    }

    private void Tick(float deltaTime)
    {
        _ticksSinceLaunch++;
        TimeToLive -= deltaTime;

        if (TimeToLive < 0)
        {
            // Once its life is spent, the projectile is destroyed over the network and the tick
            // does nothing else.
            Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
            return;
        }

        if (_impactBehavior.IsDone())
        {
            return;
        }

        var clampedDir = _currentVelocity.sqrMagnitude < 0.1
            ? GravityVector
            : Mathfx.QuakeClip(GravityVector, Quaternion.LookRotation(_currentVelocity)*Vector3.up, ArrowGlide);

        _currentVelocity += clampedDir*deltaTime;

        // The server sweep uses a 0.1 radius, twice the client's, over one tick's travel.
        var hits = Physics.SphereCastAll(_transform.position, 0.1f, _currentVelocity.normalized,
            _currentVelocity.magnitude * deltaTime, (int)LayerMaskManager.WeaponHitServer);

        RaycastHit? nearestRay = null;

        var nearestDistance = double.MaxValue;

        for (var i = 0; i < hits.Length; i ++)
        {
            if (_ignoredColliders.Contains(hits[i].collider))
            {
                continue;
            }

            var hitbox = hits[i].transform.RefTransformComponent<HitboxIdentifier>();
            // The shooter's own colliders are ignored only while the tick count is below
            // 1/TimeStep. With the default 0.016 that limit is 62.5, so the first 62 ticks (just
            // under one second) are covered, and after that the projectile can strike its shooter.
            if ((_sourceEntity != null && hits[i].transform.IsChildOf(_sourceEntity.transform) && _ticksSinceLaunch < 1/TimeStep) || (hitbox == null && hits[i].collider.isTrigger))
            {
                continue;
            }

            if (hits[i].distance < nearestDistance)
            {
                nearestRay = hits[i];
                nearestDistance = hits[i].distance;
            }
        }

       // Drag is applied before moving, whether or not anything was hit.
       _currentVelocity -= (_currentVelocity*DampingAmount*deltaTime);

        // If we hit something
        if (nearestRay.HasValue)
        {
            // Can't kill entities on hitscan, we need hit claim to do that
            if (nearestRay.Value.transform.GetComponent<HitboxIdentifier>() == null || !_requireHitClaim)
            {
                // From now on the collider is ignored, so a projectile that keeps its velocity
                // does not strike it again on the next tick. Hits found by this sweep always reach
                // the impact behaviour with HitBox None.
                _transform.position = nearestRay.Value.point;
                _ignoredColliders.Add(nearestRay.Value.collider);

                TriggerImpact(new HitInfo(nearestRay.Value), Vector3.zero, EHitboxItem.None);
                return;
            }
        }
        // Draw a line until we know the outcome of our miss/hit
        _transform.position += _currentVelocity * deltaTime;
    }

    private void TriggerImpact(HitInfo hitinfo, Vector3 nowOffset, EHitboxItem hitbox)
    {
        // The velocity the impact behaviour returns becomes the flight velocity: zero stops the
        // projectile, and an unchanged value lets it pass through.
        hitinfo.HitBox = hitbox;

        var newVelocity = _impactBehavior.ImpactServer(hitinfo, _currentVelocity, _sourceEntity);
        _currentVelocity = newVelocity;
    }

    [uLink.RPC]
    void ResyncBullets()
    {
        if (!_sourceEntity)
        {
            return;
        }

        // Needs a source carrying both NetworkEntityManagerBase and EquippedHandlerBase. It queues
        // a NetworkEventResyncBulletBuffer on the shooter 20 EntityTime units ahead.
        var entityManager = _sourceEntity.GetComponent<NetworkEntityManagerBase>();

        var equipHandler = _sourceEntity.GetComponent<EquippedHandlerBase>();

        equipHandler.AddEquipNetworkEvent(new NetworkEventResyncBulletBuffer()
        {
            ExecutionTime = entityManager.EntityTime + 20
        }, true);
    }

    [uLink.RPC]
    public void ClaimHit(uLink.NetworkViewID targetId, EHitboxItem hitbox, int bulletHitTime, int targetHitTime, Vector3 position, Vector3 launchPosition)
    {
        // Rewinds to the claimed tick first: 30 ticks flown and a claim for tick 27 runs Rewind
        // three times. Claims for later ticks do not move the projectile forward.
        while (bulletHitTime < _ticksSinceLaunch)
        {
            Rewind(TimeStep);
        }

        // Before Launch the tick count is 0, so the loop above does not rewind. At the default
        // step the limit is (int)(0.5/0.016)+1 = 32, so claims for ticks up to 31 are stored for
        // Launch to replay, and later ones trigger a resync.
        if (!_hasLaunched)
        {
            // We accept to hit claims within half a second of the projectile
            if (bulletHitTime < (int)(0.5f/TimeStep) + 1)
            {
                _preClaimedHitBox = hitbox;
                _preClaimedHitTime = bulletHitTime;
                _preClaimedTargetHitTime = targetHitTime;
                _preClaimedTargetId = targetId;
                _preclaimedHitPosition = position;
                _preclaimedLaunchPosition = launchPosition;
            }
            else
            {
                ResyncBullets();
            }
            
            return;
        }

        var victim = Singleton<HNetworkManager>.Instance.FindView(targetId);

        if (victim == null)
        {
            // Naughty boys don't send funny ids
            return;
        }

        // We accept 3M as error range
        if ((position - victim.position).sqrMagnitude > 9 && victim.gameObject.layer != LayerMask.NameToLayer("Vehicles"))
        {
            return;
        }
        // The hitbox history is checked from the projectile's rewound position along its current
        // flight direction.
        var director = _currentVelocity.normalized;
        var source = transform.position;

        var hitboxHistoryManager = victim.GetComponent<HitboxHistoryManager>();
        if (hitboxHistoryManager == null)
        {
            return;
        }

        HitInfo hitinfo;
        Vector3 offsetFromPoint;


        // A match on the claimed hitbox keeps the client's hit point and uses the flight direction
        // as the normal. Failing that, VerifyHitAny may match another hitbox, and its hit data and
        // hitbox are used as returned. If neither matches, the other peers get RPCDenied and the
        // projectile flies on unchanged.
        if (hitboxHistoryManager.VerifyHit(targetHitTime, hitbox, source, director, out hitinfo, out offsetFromPoint))
        {
            hitinfo.Point = position;
            hitinfo.Normal = director;

            TriggerImpact(hitinfo, offsetFromPoint, hitbox);
        }
        else if (hitboxHistoryManager.VerifyHitAny(targetHitTime, source, director, out hitinfo, out offsetFromPoint, out hitbox))
        {
            TriggerImpact(hitinfo, offsetFromPoint, hitbox);
        }
        else
        {
            UnreliableRPC("RPCDenied", uLink.RPCMode.Others);
        }
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// Only the source is stored; on the server, ownership comes from the shooter's NetworkView in
    /// Launch.
    /// </summary>
    public void SetData(bool isOwner, GameObject source)
    {
        _sourceEntity = source;
    }
}
