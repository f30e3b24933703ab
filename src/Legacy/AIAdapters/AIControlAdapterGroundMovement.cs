/*
 * Runs a ground creature on the server. It asks the A* Seeker for paths and hands each finished
 * path to the deterministic waypoint mover. It also copies every path and attack to the other
 * peers by RPC, so that clients replay the same movement. Update works as a small state machine
 * driven by two countdowns: _timeTillReady blocks all behavior while it is positive, and
 * _timeTillAttack runs from the start of an attack until AttemptDamage resolves the hit.
 * AttackTarget puts the creature into AttackChase, where it keeps repathing toward a predicted
 * meeting point until it is in range and has line of sight. InitiateAttack then either stops
 * beside the target (melee) or paths to a point near it (ranged), while Flee, Stop and the
 * path-completion callback change the shared focus and state.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// This is the adapter that interfaces with the creature ground movement behavior.
/// </summary>
public class AIControlAdapterGroundMovement : HurtMonoBehavior, IAIControlAdapter
{
    /// <summary>
    /// Caps the length of the intercept lead in GetMeetingPosition, and is also passed as the last
    /// argument to Mathfx.CalculateInterceptCourse.
    /// </summary>
    public float LeadMax = 0.5f;

    /// <summary>
    /// The distance at which the creature will try to stop moving to attack the player.
    /// </summary>
    public float AttackDistance = 2;

    /// <summary>
    /// The amount of damage to give the player.
    /// </summary>
    public float DamageAmount = 20f;

    /// <summary>
    /// The real distance to target to stop at.
    /// </summary>
    public float AttackDistanceTarget = 1;

    /// <summary>
    /// The time in secconds between the AI starting its attack animation
    /// and the damage being delievered.
    /// </summary>
    public float MinimumAttackDelay = 0.7f;

    /// <summary>
    /// When set, PathCompleted locks the mover onto the focused object's transform; the pre-attack
    /// step and AttemptDamage then aim at that lock.
    /// </summary>
    public bool LockOnArrival;

    /// <summary>
    /// The time to wait after the path controller has stopped before resolving an attack.
    /// This is so that we don't hit the player faster than our animation indicates.
    /// </summary>
    public float AttackArrivalDelay;

    /// <summary>
    /// The distance the creature should flee if threatened.
    /// </summary>
    public float FleeDistance = 50f;

    /// <summary>
    /// The max distance away from the target to try to attack from.
    /// </summary>
    public float AttackMoveRadius = 5;

    /// <summary>
    /// IF this is true, the creature will attack the player from anywhere within its attack arc
    /// </summary>
    public bool RandomAttackPositionArc;

    /// <summary>
    /// Whether or not this attacker attacks the player from a distance
    /// </summary>
    public bool RangedAttacker;

    /// <summary>
    /// The target being chased or fled from; null means there is none. It is cleared when the
    /// target dies, on Stop, and when a flee path completes.
    /// </summary>
    private GameObject _focusedObject;
    private Seeker _seeker;
    /// <summary>
    /// True from a Seeker.StartPath request until its callback runs. While it is set, MoveTowards
    /// and Flee ignore new requests, so only one path request is pending at a time.
    /// </summary>
    private bool _waitingForNewPath;
    private Transform _transform;
    private NetMovementDeterministicWaypointCommon _pathMovement;

    /// <summary>
    /// Urgency saved by MoveTowards and read by OnFoundPath when the requested path arrives.
    /// </summary>
    private EAIIntentionUrgency _movementUrgency;
    /// <summary>
    /// Recovery countdown in seconds. While it is positive, Update only counts it down and
    /// AttackTarget refuses new targets.
    /// </summary>
    private float _timeTillReady;
    /// <summary>
    /// Countdown from the start of an attack to the damage. While it is positive, MoveTowards and
    /// AttackTarget refuse their requests.
    /// </summary>
    private float _timeTillAttack;
    /// <summary>
    /// Time.time after which AttackChase may request another path.
    /// </summary>
    private float _nextRepath;
    private ICreatureAttackBehavior _creatureAttackBehavior;
    /// <summary>
    /// Set by a landed hit and read when recovery next expires, which triggers a one-time retreat.
    /// </summary>
    private bool _hitSuccess;

    /// <summary>
    /// Raised from Update when the focused object's PlayerStatManager reports Dead.
    /// </summary>
    public TargetKilledEvent TargetKilled
    {
        get;
        set;
    }

    public EGroundMovementState State
    {
        get;
        set;
    }

    /// <summary>
    /// Caches sibling components and gives the attack behavior a single damage effect of
    /// -DamageAmount (20 becomes -20). Because the value is read only here, changing DamageAmount
    /// after Awake has no effect on that effect.
    /// </summary>
    public void Awake()
    {
        _seeker = GetComponent<Seeker>();
        _transform = transform;
        _pathMovement = GetComponent<NetMovementDeterministicWaypointCommon>();
        _creatureAttackBehavior = GetComponent<ICreatureAttackBehavior>();

        _pathMovement.PathCompleted += PathCompleted;

        if (_creatureAttackBehavior != null)
        {
            _creatureAttackBehavior.EntityEffects = new List<IEntityEffect>();
            _creatureAttackBehavior.EntityEffects.Add
                (
                    new EntityEffectFluid(EEntityFluidEffectType.CreatureToPlayerDamage,
                                          EEntityEffectFluidModifierType.AddValueWithMods,
                                          -DamageAmount));
        }
    }

    /// <summary>
    /// One hundred seconds of recovery makes Update skip all other behavior for that long.
    /// </summary>
    public void OnDead()
    {
        _timeTillReady = 100;
    }

    /// <summary>
    /// Resets the per-spawn state so the creature starts Idle with no target. The 10-second ready
    /// time holds off any behavior right after spawning.
    /// </summary>
    public virtual void OnNetInstantiate()
    {
        _movementUrgency = EAIIntentionUrgency.Normal;
        _waitingForNewPath = false;
        _focusedObject = null;
        _timeTillReady = 10f;
        _timeTillAttack = 0;
        _nextRepath = 0;
        _hitSuccess = false;
        _focusedObject = null;

        _pathMovement.PathCompleted += PathCompleted;

        State = EGroundMovementState.Idle;
    }

    public void Update()
    {
        if (_timeTillReady > 0)
        {
            _timeTillReady -= Time.deltaTime;
            if (_timeTillReady <= 0)
            {
                // After a landed hit, the creature backs off with an urgent move to a random point
                // within 10 units, then takes one more second of recovery. Clearing the flag makes
                // this happen once per hit.
                if (_hitSuccess)
                {
                    MoveTowards(_transform.position + Random.insideUnitCircle.x0z()*10, EAIIntentionUrgency.Urgent);
                    _timeTillReady = 1;
                    _hitSuccess = false;
                }
            }

            // Nothing below runs during recovery, including the dead-target check.
            return;
        }

        // This runs every frame in any state. When the target has died, the creature drops it and
        // wanders to a random point within AttackMoveRadius.
        if (_focusedObject != null)
        {
            var playerStatManager = _focusedObject.GetComponent<PlayerStatManager>();
            if (playerStatManager && playerStatManager.Dead)
            {
                if (TargetKilled != null)
                {
                    TargetKilled();
                }

                _focusedObject = null;

                State = EGroundMovementState.Wandering;

                MoveTowards(_transform.position + Random.insideUnitCircle.x0z()*AttackMoveRadius, EAIIntentionUrgency.Normal);
            }
        }

        if (_timeTillAttack > 0)
        {
            _timeTillAttack -= Time.deltaTime;

            // The hit resolves here. AttemptDamage also sets a recovery time, so chasing resumes
            // only after that time runs out.
            if (_timeTillAttack <= 0)
            {
                AttemptDamage();
                State = EGroundMovementState.AttackChase;
            }
            else if (_timeTillAttack  < .3f && _timeTillAttack + Time.deltaTime > .3f)
            {
                // This fires only on the frame the countdown crosses 0.3 seconds. For example,
                // 0.32 with a deltaTime of 0.05 gives 0.27, and 0.27 + 0.05 = 0.32 is above 0.3.
                // Nothing happens when the mover has no target lock.
                Transform move = _pathMovement.TargetLock;
                if (move != null)
                {
                    _creatureAttackBehavior.PreAttack(move.position, move.gameObject.GetComponentByInterface<IVelocityProvider>().GetVelocity());
                }
            }
        }
        else if (State == EGroundMovementState.AttackChase)
        {
            // Losing the target while chasing drops the creature back to Idle.
            if (_focusedObject == null)
            {
                State = EGroundMovementState.Idle;
                _focusedObject = null;
                return;
            }
            // We have queried LOS, but the player has moved since then
            // Check if we are withing LOF distance

            Vector3 targetPosition = GetMeetingPosition(_focusedObject, false, EAIIntentionUrgency.Leap);
            // The range test uses the leap-speed prediction without randomizing it.
            Vector3 directionToPlayer = targetPosition - _transform.position;

            // Comparing squared lengths avoids a square root; an AttackDistance of 2 is checked
            // against 4. After normalizing, a y below 0.3 rejects a target more than about 17
            // degrees above the creature.
            if (directionToPlayer.sqrMagnitude < AttackDistance*AttackDistance)
            {
                // Direction to player points along the horizontal plane (level with feet)
                directionToPlayer.Normalize();
                // Raycast to the player
                if (directionToPlayer.y < 0.3f && LOSCheck(targetPosition, _focusedObject))
                {
                    // Returning skips the repath below. A melee attack has just set
                    // _timeTillAttack, and a ranged attack has just left AttackChase.
                    InitiateAttack(directionToPlayer, targetPosition);
                    return;
                }
            }

            // We are out of the cylendar of lof, recalculate path
            if (_nextRepath < Time.time)
            {
                // The goal is a randomized meeting point and is skipped when it lies within 1
                // unit. MoveTowards may still refuse the request, but the throttle advances
                // anyway.
                Vector3 target = GetMeetingPosition(_focusedObject, true, EAIIntentionUrgency.Urgent);
                if (Vector3.Distance(target, transform.position) > 1)
                {
                    MoveTowards(target, EAIIntentionUrgency.Urgent);
                }

                // A random 0.5 to 1 second interval between path requests.
                _nextRepath = Time.time + Random.Range(0.5f, 1.0f);
            }
        }
    }

    /// <summary>
    /// Casts a ray starting 1 unit above the creature's feet, parallel to the line toward
    /// targetPosition, up to 500 units on the AILOS mask. The result is true only when the first
    /// collider hit belongs to the target GameObject itself.
    /// </summary>
    public bool LOSCheck(Vector3 targetPosition, GameObject target)
    {
        Vector3 currentPosition = _transform.position;

        RaycastHit hit;
        if (Physics.Raycast(currentPosition + Vector3.up,
                            (targetPosition - currentPosition),
                            out hit,
                            500,
                            (int)LayerMaskManager.AILOS))
        {
            return hit.collider.gameObject == target;
        }

        return false;
    }

    public void InitiateAttack(Vector3 directionToPlayer, Vector3 targetPosition)
    {
        if (_creatureAttackBehavior == null)
        {
            Debug.LogWarning("Attempting to attack but creature has no attack behaviour");
            return;
        }

        // The attack point is AttackDistanceTarget units from targetPosition, on the creature's
        // side and flattened. Example: target at (10,0,0), creature at the origin and
        // AttackDistanceTarget 1 give the point (9,0,0). RandomAttackPositionArc turns that offset
        // by a random whole number of degrees from -90 to 89 about the vertical.
        directionToPlayer.y = 0;
        Vector3 directionOfAttack = RandomAttackPositionArc
                                ? Quaternion.Euler(0, Random.Range(-90, 90), 0)*-directionToPlayer
                                : -directionToPlayer;
        directionOfAttack = directionOfAttack * AttackDistanceTarget + targetPosition;

        if (!RangedAttacker)
        {
            // The countdown is the larger of the arrival time plus AttackArrivalDelay and
            // MinimumAttackDelay. For example, 0.4 + 0.1 = 0.5 against 0.7 gives 0.7.
            float timeToStop = _pathMovement.StopAtPoint(directionOfAttack, EAIIntentionUrgency.Leap, 999f);
            _creatureAttackBehavior.BeginConstantAttack();
            _pathMovement.DirectionLock = Quaternion.LookRotation(directionToPlayer.normalized);

            _timeTillAttack = Mathf.Max(timeToStop + AttackArrivalDelay, MinimumAttackDelay);

            // Sends the absolute server time of the hit rather than a delay, so each client can
            // schedule the same moment whatever its latency.
            RPC("AT", uLink.RPCMode.Others,
                new object[]
                    {
                        _focusedObject.uLinkNetworkView().viewID,
                        directionOfAttack,
                        directionToPlayer,
                        (float)(uLink.NetworkTime.serverTime + _timeTillAttack)
                    });
        }
        else
        {
            // A ranged attacker paths to the attack point instead, and the attack continues in
            // OnRangeFoundPath. Leaving AttackChase stops the chase branch in Update meanwhile.
            _seeker.ReleaseClaimedPath();
            _seeker.StartPath(_transform.position, directionOfAttack, OnRangeFoundPath);
            _waitingForNewPath = true;
            State = EGroundMovementState.RangeAttackSetup;
        }
    }

    

    /// <summary>
    /// Rejects failed paths, paths with fewer than two points, and paths whose first two points lie
    /// within 0.1 of each other. After a rejection the creature stays in RangeAttackSetup.
    /// </summary>
    private void OnRangeFoundPath(Path path)
    {
        _waitingForNewPath = false;

        if (_focusedObject == null)
        {
            //Focus lost?
            return;
        }

        if (gameObject == null)
        {
            return;
        }

        _waitingForNewPath = false;

        if (path.error || path.vectorPath.Count < 2 || Mathfx.Approx(path.vectorPath[0], path.vectorPath[1], 0.1f))
        {
            return;
        }

        // Advances a backed-up copy of the mover 0.3 seconds and then restores it, to get the
        // position the creature will have by then. The new path starts from that position at that
        // time, so the switch has no jump. BackupState and LoadState must surround UpdateToTime.
        _pathMovement.BackupState();
        _pathMovement.UpdateToTime(Time.time + 0.3f);
        Vector3 position = _pathMovement.GetState().Position;
        _pathMovement.LoadState();

        path.vectorPath[0] = position;

        _waitingForNewPath = false;
        State = EGroundMovementState.AttackChase;

        float timeToStop = _pathMovement.SetNewPath(path.vectorPath, EAIIntentionUrgency.Leap, Time.time + 0.3f);
        // Uses the same countdown rule as the melee branch.
        _timeTillAttack = Mathf.Max(timeToStop + AttackArrivalDelay, MinimumAttackDelay);

        // Sends clients the path, its absolute start time and the absolute time of the hit.
        RPC("ATR", uLink.RPCMode.Others,
            new object[]{
                        _focusedObject.uLinkNetworkView().viewID,
                        path.vectorPath.ToArray(),
                        (float)(uLink.NetworkTime.serverTime + 0.3f),
                        (float)(uLink.NetworkTime.serverTime + _timeTillAttack)
                    });
    }

    /// <summary>
    /// Resolves the hit against the locked target's position and velocity, or at the creature's own
    /// position with zero velocity when nothing is locked. A landed hit gives 0.5 seconds of
    /// recovery followed by a retreat; a miss gives 1 second. Both locks are then cleared for the
    /// next approach.
    /// </summary>
    private void AttemptDamage()
    {
        Transform targetTransform = _pathMovement.TargetLock;
        bool attackLanded = false;
        if (targetTransform != null)
        {
            attackLanded = _creatureAttackBehavior.AttackServer(targetTransform.position, targetTransform.gameObject.GetComponentByInterface<IVelocityProvider>().GetVelocity());
        }
        else
        {
            attackLanded = _creatureAttackBehavior.AttackServer(_transform.position, Vector3.zero);
        }

        _creatureAttackBehavior.EndConstantAttack();

        if (attackLanded)
        {
            _hitSuccess = true;
            _timeTillReady = 0.5f;
        }
        else
        {
            _timeTillReady = 1;
        }

        _pathMovement.TargetLock = null;
        _pathMovement.DirectionLock = null;
    }

    /// <summary>
    /// Called by the mover when a path ends. Reaching the end of a flee path forgets the threat,
    /// but State stays Fleeing.
    /// </summary>
    private void PathCompleted(bool success)
    {
        if (gameObject == null)
        {
            return;
        }

        if (LockOnArrival && _focusedObject != null)
        {
            _pathMovement.TargetLock = _focusedObject.transform;
        }

        if (State == EGroundMovementState.Fleeing)
        {
            _focusedObject = null;
        }
    }

    /// <summary>
    /// Returns false without making a request while an attack is counting down or a path is
    /// pending. It also returns false when the urgency is below Leap and the mover still has a
    /// current path node. Otherwise it releases the previously claimed path and requests a new one,
    /// which OnFoundPath receives.
    /// </summary>
    public bool MoveTowards(Vector3 targetPosition, EAIIntentionUrgency urgency)
    {
        if (_timeTillAttack > 0)
        {
            return false;
        }

        // Ignore move requests if we are waiting for another path and the path hasn't (probably) ended yet (less urgent)
        if (_waitingForNewPath || (urgency < EAIIntentionUrgency.Leap && _pathMovement.CurrentPathNode >= 0))
        {
            return false;
        }

        var position = _transform.position;
        _seeker.ReleaseClaimedPath();
        _seeker.StartPath(position, targetPosition, OnFoundPath);
        _waitingForNewPath = true;
        _movementUrgency = urgency;

        return true;
    }

    /// <summary>
    /// Ignored during either countdown. Otherwise it only sets the focus and state, and Update does
    /// the chasing.
    /// </summary>
    public void AttackTarget(GameObject target)
    {
        if (_timeTillAttack > 0 || _timeTillReady > 0)
        {
            return;
        }

        _focusedObject = target;
        State = EGroundMovementState.AttackChase;
    }

    /// <summary>
    /// Predicts where to meet the target from its velocity and the creature's speed at the given
    /// urgency. Velocity is zero without a provider; Equals(null) also catches a destroyed Unity
    /// object behind the interface.
    /// </summary>
    private Vector3 GetMeetingPosition(
        GameObject target,
        bool randomize = false,
        EAIIntentionUrgency speed = EAIIntentionUrgency.Urgent)
    {
        var velocityProvider = target.GetComponentByInterface<IVelocityProvider>();
        Vector3 targetVelocity = Vector3.zero;
        if (velocityProvider != null && !velocityProvider.Equals(null))
        {
            targetVelocity = velocityProvider.GetVelocity();
        }
        Vector3 targetPos = target.transform.position;
        Vector3 position = _transform.position;
        Vector3 lead = Mathfx.CalculateInterceptCourse(targetPos, targetVelocity, position,
                                                   _pathMovement.CalculateSpeed(speed), LeadMax);
        // Clamps the lead; for example, a lead of length 2 with LeadMax 0.5 is scaled down to 0.5.
        float magnitude = lead.magnitude;
        if (magnitude > LeadMax)
        {
            lead = (lead/magnitude)*LeadMax;
            magnitude = LeadMax;
        }
        // Randomizing adds a horizontal offset whose radius is min(5, half of |position -
        // targetPos + lead|); a length of 8 gives a radius of 4.
        return targetPos + lead + (randomize
                                       ? (Mathf.Min(5, (position - targetPos + lead).magnitude/2)*Random.insideUnitCircle).x0z()
                                       : Vector3.zero);
    }

    /// <summary>
    /// Ignored while a path is pending, when already fleeing from the same object, or when the
    /// object is null. Otherwise it ends recovery and alerts clients. It then moves urgently to a
    /// point FleeDistance directly away from the threat, plus a random offset of up to
    /// FleeDistance/2.
    /// </summary>
    public void Flee(GameObject fromObject)
    {
        if (_waitingForNewPath || (_focusedObject == fromObject && State == EGroundMovementState.Fleeing))
        {
            return;
        }

        if (fromObject == null)
        {
            return;
        }

        _timeTillReady = 0;

        _focusedObject = fromObject;
        Vector3 yourCoordinates = fromObject.transform.position;
        Vector3 myCoordinates = _transform.position;
        TriggerStateServer(EAIStateMessage.Alerted);
        // Example: threat at the origin, creature at (10,0,0) and FleeDistance 50 give (60,0,0)
        // with up to 25 units of scatter.
        Vector2 ranVec = Random.insideUnitCircle*FleeDistance/2;
        MoveTowards(myCoordinates + (myCoordinates - yourCoordinates).normalized*FleeDistance + new Vector3(ranVec.x, 0, ranVec.y),
                    EAIIntentionUrgency.Urgent);

        // Set even when MoveTowards refused the request.
        State = EGroundMovementState.Fleeing;
    }

    /// <summary>
    /// Clears the focus and lowers the urgency, but does not cancel a path already being followed
    /// or a running attack countdown.
    /// </summary>
    public void Stop()
    {
        _focusedObject = null;
        State = EGroundMovementState.Idle;
        _movementUrgency = EAIIntentionUrgency.Lazy;
    }

    void OnFoundPath(Path path)
    {
        if (gameObject == null || networkView == null || !gameObject.activeInHierarchy)
        {
            // We have been destroyed or switched networkview since the path request, don't do anything          
            return;
        }

        // Reset the waitingForNewPath variable as the new path has been calculacted.
        _waitingForNewPath = false;
        if (path.error || path.vectorPath.Count < 2 || Mathfx.Approx(path.vectorPath[0], path.vectorPath[1], 0.1f))
        {
            return;
        }

        // Tells clients the creature is no longer resting.
        TriggerStateServer(EAIStateMessage.Idle);

        // Replaces the buffered "SP" RPC, so a client that joins later receives only the latest
        // path.
        RemoveRPCsByName("SP");

        // Starts the path at the position predicted 0.3 seconds ahead, as OnRangeFoundPath does,
        // and tells clients that same start time.
        _pathMovement.BackupState();
        _pathMovement.UpdateToTime(Time.time + 0.3f);
        Vector3 position = _pathMovement.GetState().Position;
        _pathMovement.LoadState();
        path.vectorPath[0] = position;
        RPC("SP", uLink.RPCMode.OthersBuffered,
            new object[] { path.vectorPath.ToArray(), (byte)_movementUrgency, (float)uLink.NetworkTime.serverTime + 0.3f });
        _pathMovement.SetNewPath(path.vectorPath, _movementUrgency, Time.time + 0.3f);
    }

    /// <summary>
    /// Unsubscribes from the Seeker and the mover and releases the claimed path.
    /// </summary>
    public void OnNetDestroy()
    {
        if (_seeker != null)
        {
            _seeker.pathCallback -= OnFoundPath;
            _seeker.ReleaseClaimedPath();
        }

        if (_pathMovement)
        {
            _pathMovement.PathCompleted -= PathCompleted;
        }
    }

    /// <summary>
    /// Sends a one-byte state to other peers, where the client component's A handler reads it.
    /// </summary>
    public void TriggerStateServer(EAIStateMessage state)
    {
        RPC("A", uLink.RPCMode.Others, new object[] {(byte) state});
    }
}
