/*
 * Turns a crashed passenger into a loose physics body: collisions damage the passenger and break
 * legs in proportion to the change in velocity, and once the body settles it either stands the
 * passenger up or lets them crawl. Awake builds the reusable damage and broken-leg effects and
 * hooks seat and stats events. FixedUpdate counts down a minimum crash time, then asks CanGetUp
 * and either starts the get-up sequence or switches to CrawlUpdate. The get-up sequence freezes
 * physics, blends the pose with RollPosition and queues an exit event after 1.5 seconds. The
 * seat's exit then destroys the network object.
 */
using System.Collections;
using UnityEngine;

public class VehicleControllerCrash : VehicleControllerBase {
    /// <summary>
    /// The damage and leg-break thresholds are compared with the squared magnitude of the velocity
    /// change in HandleCollision, not with a true impulse.
    /// </summary>
    public float MinDmgImpulse;
    public float MaxDmgImpulse;
    public float MinDmgAmount;
    public float MaxDmgAmount;

    public float MinLegBreakImpulse;
    public float MaxLegBreakImpulse;
    public float MinLegBreakTime;
    public float MaxLegBreakTime;
    /// <summary>
    /// Upper bound on the broken-leg duration that BreakLeg allows when a break lands on an
    /// existing one.
    /// </summary>
    public float MaxTotalLegBreakTime;

    private bool _gettingUp;
    private bool _crawling;
    /// <summary>
    /// Counts down in FixedUpdate from MinCrashTime; get-up or crawl can only start once it goes
    /// below zero.
    /// </summary>
    private float _crashTime;
    /// <summary>
    /// First contact normal of the latest collision, used by CrawlUpdate to orient its forces; it
    /// starts as world up until something is hit.
    /// </summary>
    private Vector3 _lastNormal = Vector3.up;
    private EntityEffectFluid _dmgEffect;
    private AppliedEntityBinaryEffect _brokenLegEffect;
    private float _lastDamageTime;
    /// <summary>
    /// Velocity at the previous FixedUpdate, so HandleCollision can measure the change the
    /// collision caused.
    /// </summary>
    private Vector3 _lastVelocity;
    public float CrawlPower = 10000;
    public float CrawlTorque = 200;
    private NetworkEntityManagerBase _passengerNetworkManager;
    private EntityStats _passengerStats;
    public LayerMask CollisionMask;
    private Collider[] _localColliders;
    public float MinCrashTime = 3;
    /// <summary>
    /// Static, so all instances share it; any overlap beyond 100 colliders is not returned.
    /// </summary>
    static Collider[] _colliderBuffer = new Collider[100];

    protected override void Awake() {
        base.Awake();
        // Created with a zero amount; the amount and source are set before each Apply.
        _dmgEffect = new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods,
            0, 0, false, true, true, float.MinValue, float.MaxValue);
        _dmgEffect.OverrideSourceData(EntityEffectSourceData.FallDamage);

        _brokenLegEffect = new AppliedEntityBinaryEffect("StatBarsBrokenLeg", "EntityStats/BinaryEffects/BrokenLeg");
        _brokenLegEffect.SetDescriptionKey("EntityStats/BinaryEffects/Descriptions/BrokenLeg");
        _brokenLegEffect.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Pace, EEntityEffectFluidModifierType.ImpactMultiplier, -0.5f, 0, true, true, true, float.MinValue, float.MaxValue));

        ThisSeat.PostOnEnter += OnEnterVehicle;
        ThisSeat.PostOnExit += OnExitVehicle;
        _stats.OnEventPublished += StatsOnEventPublished;
        // Cached so CanGetUp can ignore the vehicle's own colliders.
        _localColliders = GetComponentsInChildren<Collider>();
    }

    public override void OnNetInstantiate() {
        base.OnNetInstantiate();

        // Restores physics and flags on each instantiation, because StartGetUp leaves the body
        // kinematic and without collisions.
        _rigidbody.isKinematic = false;
        _rigidbody.detectCollisions = true;
        _crawling = false;
        _gettingUp = false;
        _crashTime = MinCrashTime;
    }

    void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData) {
        // Forwards damage taken by this object to the passenger, keeping the original source; it
        // is ignored before anyone has entered.
        if (eventData.EventType == EEntityEventType.Damaged && _passengerStats != null) {
            _dmgEffect.OveriddenSourceData = sourceData;
            _dmgEffect.SetAmount((float)eventData.Data);
            _dmgEffect.Apply(_passengerStats, EHitboxItem.None, 1);
        }
    }

    void OnEnterVehicle() {
        _passengerNetworkManager = ThisSeat.Passenger.GetComponent<NetworkEntityManagerBase>();
        _passengerStats = ThisSeat.Passenger.GetComponent<EntityStats>();
    }

    void OnExitVehicle() {
        // Leaving the seat destroys the vehicle, so it lasts only as long as its passenger.
        Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
    }

    protected override void FixedUpdate() {
        // Getting up is final: once it starts, this update does nothing more.
        if (ThisSeat.Passenger == null || _gettingUp) {
            return;
        }
        if (_crawling) {
            CrawlUpdate();
            return;
        }

        _crashTime -= Time.fixedDeltaTime;
        _lastVelocity = _rigidbody.velocity;
        // Both checks are on squared values, so they mean a speed under 2 units per second and an
        // angular speed under 2 radians per second.
        if (_rigidbody.velocity.sqrMagnitude < 4f) {
            if (_rigidbody.angularVelocity.sqrMagnitude < 4f
                && !_gettingUp && _crashTime < 0f) {
                if (CanGetUp()) {
                    // just get up
                    StartGetUp();
                }
                else {
                    _crawling = true;
                    // Sent only once, since _crawling routes later updates to CrawlUpdate.
                    RPC("ShowCrawlMessage", _passengerStats.networkView.owner);
                }
            }
        }
    }

    void StartGetUp() {
        _gettingUp = true;
        _rigidbody.isKinematic = true;
        _rigidbody.detectCollisions = false;
        RPC("GetUp", uLink.RPCMode.Others);
        // The pose blends over 0.25 seconds, and the exit is queued at 1.5 seconds, after the
        // blend has finished.
        StartCoroutine(RollPosition(.25f));
        StartCoroutine(Exit(1.5f));
    }

    void CrawlUpdate() {
        // Crawl input only applies while nearly at rest, and each such step first retries getting
        // up.
        if (_rigidbody.velocity.sqrMagnitude < 4f && _rigidbody.angularVelocity.sqrMagnitude < 4f) {
            if (CanGetUp()) {
                // just get up
                StartGetUp();
            }
            else {
                // compute plane from normal and up
                var stickUp = Vector3.ProjectOnPlane(transform.up, _lastNormal).normalized;
                var stickSide = Vector3.Cross(_lastNormal, stickUp);

                // A dot product below 0.6 means the surface is tilted more than about 53 degrees
                // from flat.
                if (Vector3.Dot(_lastNormal, Vector3.up) < .6f) {
                    // roll plane about side axis until normal becomes more up
                    var rolledForward = Quaternion.AngleAxis(50, stickSide) * Vector3.up;
                    stickUp = Vector3.ProjectOnPlane(transform.up, rolledForward).normalized;
                    stickSide = Vector3.Cross(rolledForward, stickUp);
                }

                // Forces are added every fixed step while a key is held; forward wins over
                // backward and left over right.
                if (ThisSeat.CurrentInput.Forward) {
                    _rigidbody.AddForce(stickUp * CrawlPower);
                }
                else if (ThisSeat.CurrentInput.Backward) {
                    _rigidbody.AddForce(stickUp * -CrawlPower);
                }

                if (ThisSeat.CurrentInput.StrafeLeft) {
                    _rigidbody.AddForce(stickSide * -CrawlPower);
                }
                else if (ThisSeat.CurrentInput.StrafeRight) {
                    _rigidbody.AddForce(stickSide * CrawlPower);
                }
            }
        }
    }

    private bool CanGetUp() {
        // An upright capsule 2 units tall with radius 0.36 is approximated by three spheres.
        var height = 2;
        var overlapR = .36f;

        var standUp = transform.position + Vector3.up * 1.1f;
        // make sure spawn is not in a rock
        if (PhysicsHelpers.IsInRock(standUp, false)) {
            return false;
        }
        // With standUp 1.1 above the body, the spheres sit at 0.46, 1.1 and 1.74 above it,
        // covering roughly 0.1 to 2.1.
        Vector3 pos1 = standUp - Vector3.up * (height / 2f) + Vector3.up * overlapR;
        Vector3 pos2 = standUp + Vector3.up * (height / 2f) - Vector3.up * overlapR;
        int count = Physics.OverlapSphereNonAlloc(pos1, overlapR, _colliderBuffer, CollisionMask, QueryTriggerInteraction.Ignore);
        // Hits on the vehicle's own colliders are subtracted; the break keeps each hit from being
        // counted twice. Any remaining hit blocks standing up.
        for (int i = count - 1; i >= 0; i--) {
            for (int j = 0; j < _localColliders.Length; j++) {
                if (_colliderBuffer[i] == _localColliders[j]) {
                    count--;
                    break;
                }
            }
        }
        if (count > 0) {
            return false;
        }
        count = Physics.OverlapSphereNonAlloc(standUp, overlapR, _colliderBuffer, CollisionMask, QueryTriggerInteraction.Ignore);
        for (int i = count - 1; i >= 0; i--) {
            for (int j = 0; j < _localColliders.Length; j++) {
                if (_colliderBuffer[i] == _localColliders[j]) {
                    count--;
                    break;
                }
            }
        }
        if (count > 0) {
            return false;
        }
        count = Physics.OverlapSphereNonAlloc(pos2, overlapR, _colliderBuffer, CollisionMask, QueryTriggerInteraction.Ignore);
        for (int i = count - 1; i >= 0; i--) {
            for (int j = 0; j < _localColliders.Length; j++) {
                if (_colliderBuffer[i] == _localColliders[j]) {
                    count--;
                    break;
                }
            }
        }
        if (count > 0) {
            return false;
        }
        return true;
    }

    void Exit() {
        // Scheduled a fixed number of ticks ahead of the passenger's entity time; the exit
        // position is the seat offset turned into world space.
        _passengerNetworkManager.AddEvent(new NetworkEventExitVehicle {
            ExecutionTime =
                _passengerNetworkManager.EntityTime +
                Singleton<GameManager>.Instance.NetEventFutureTickOffset,
            Vehicle = networkView,
            Velocity = GetComponent<Rigidbody>().velocity,
            ExitPosition =
                transform.position +
                transform.TransformVector(ThisSeat.GetSeatOffset())
        }, true, -1);
    }

    IEnumerator Exit(float timeToExit) {
        yield return new WaitForSeconds(timeToExit);
        Exit();
    }

    IEnumerator RollPosition(float blendTime) {
        var startRot = transform.rotation;
        // The new facing is the body's down direction flattened onto the ground; if up is exactly
        // vertical this is zero, so forward is used.
        var xzForward = Vector3.ProjectOnPlane(-transform.up, Vector3.up);
        var startPos = transform.position;
        // SeatOffset is subtracted as a world vector, without rotating it by the body.
        var targetPos = transform.position - ThisSeat.SeatOffset/2;

        if (xzForward == Vector3.zero) {
            xzForward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
        }
        xzForward = xzForward.normalized;
        var targetRot = Quaternion.LookRotation(xzForward);
        var t = 0f;
        _rigidbody.isKinematic = true;
        while (t < blendTime) {
            // On the last frame t/blendTime can pass 1; Slerp and Lerp clamp it, so the pose ends
            // at the target.
            t += Time.deltaTime;
            transform.rotation = Quaternion.Slerp(startRot, targetRot, t/blendTime);
            transform.position = Vector3.Lerp(startPos, targetPos, t/blendTime);
            yield return null;
        }
    }

    private void DamagePassenger(float amount) {
        if (_passengerStats != null) {
            // Damage is always sent as a negative amount, so 25 and -25 both become -25.
            var actual = -Mathf.Abs(amount);
            _dmgEffect.OverrideSourceData(EntityEffectSourceData.FallDamage);
            _dmgEffect.SetAmount(actual);
            _dmgEffect.Apply(_passengerStats, EHitboxItem.None, 1);
        }
        else {
            Debug.LogWarning("crash vehicle could not damage null passenger", gameObject);
        }
    }

    private void BreakLeg(float timeBroken) {
        BinaryEffectInstance legInstance =
            _passengerStats.GetBinaryEffect(EEntityBinaryEffectType.BrokenLeg);
        if (legInstance != null) {
            // they are already broken, break them more
            var currentLegBreakTimeLeft = MaxTotalLegBreakTime - legInstance.ExpireTime;
            var actualLegTimeBroken = Mathf.Clamp(timeBroken, 0, currentLegBreakTimeLeft);
            _brokenLegEffect.AutoExpire(actualLegTimeBroken);
            _passengerStats.AddBinaryEffect(EEntityBinaryEffectType.BrokenLeg, _brokenLegEffect);
        }
        else {
            _brokenLegEffect.AutoExpire(timeBroken);
            _passengerStats.AddBinaryEffect(EEntityBinaryEffectType.BrokenLeg, _brokenLegEffect);

        }
    }

    void OnCollisionEnter(Collision collision) {
        HandleCollision(collision);
    }

    void HandleCollision(Collision collision) {
        if (collision.contacts.Length < 1) {
            return;
        }

        // The normal is updated even during the cooldown, so crawling uses the latest contact.
        _lastNormal = collision.contacts[0].normal;
        // A one-second cooldown covers both damage and leg breaks, but it is restarted only by
        // damage.
        if (_gettingUp || Time.time - _lastDamageTime < 1f) {
            return;
        }

        var deltaVelSqrMag = (_rigidbody.velocity - _lastVelocity).sqrMagnitude;
        if (deltaVelSqrMag > MinDmgImpulse) {
            _lastDamageTime = Time.time;

            // With thresholds 100 and 400 and a change of 250, p is 0.5 and the amount lies
            // halfway; InverseLerp clamps, so larger changes give MaxDmgAmount.
            var p = Mathf.InverseLerp(MinDmgImpulse, MaxDmgImpulse, deltaVelSqrMag);
            var amount = Mathf.Lerp(MinDmgAmount, MaxDmgAmount, p);

            DamagePassenger(amount);
        }

        // Checked separately from damage, so a leg can break even below the damage threshold.
        if (deltaVelSqrMag > MinLegBreakImpulse && _passengerStats != null) {
            var legBreakPercent = Mathf.InverseLerp(MinLegBreakImpulse, MaxLegBreakImpulse, deltaVelSqrMag);
            var timeBroken = Mathf.Lerp(MinLegBreakTime, MaxLegBreakTime, legBreakPercent);
            BreakLeg(timeBroken);
        }
    }

    public override bool IsKittedOut() {
        return false;
    }
}
