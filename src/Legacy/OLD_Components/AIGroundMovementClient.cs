/*
 * Replays on clients the ground movement and attacks the server adapter sends: SP paths, AT melee
 * stops, ATR ranged paths and A state messages. Each RPC turns the server's absolute server time
 * into an offset from local Time.time. This lets the deterministic waypoint mover and the attack
 * animation follow the server's schedule. Update counts down to the scheduled hit, plays the
 * client attack, then waits one second. PathCompleted applies any pending target lock and ends the
 * constant attack.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIGroundMovementClient : NetworkEntityComponentBase
{
    /// <summary>
    /// The time in secconds between the AI starting its attack animation
    /// and the damage being delievered.
    /// </summary>
    public float AttackArrivalDelay;

    /// <summary>
    /// The radius around the player that will trigger an AI attack.
    /// </summary>
    public float AttackRadius = 3;
    /// <summary>
    /// When set, AT and ATR store the target as a pending lock, which is applied only when the
    /// current path completes.
    /// </summary>
    public bool LockOnArrival;

    private ICreatureAnimationInputs _animationInputs;
    private NetMovementDeterministicWaypointClient _pathMovement;
    private float _timeTillAttack;
    private ICreatureAttackBehavior _attackBehavior;
    private Transform _transform;
    private float _timeTillReady;

    private Transform _pendingLock;

    public void Awake()
    {
        _animationInputs = gameObject.GetComponentByInterface<ICreatureAnimationInputs>();
        _pathMovement = GetComponent<NetMovementDeterministicWaypointClient>();
        _attackBehavior = gameObject.GetComponentByInterface<ICreatureAttackBehavior>();
        _transform = transform;
    }

    /// <summary>
    /// Resets the countdowns for a new network start; OnDestroy removes the subscription added
    /// here.
    /// </summary>
    protected override void NetworkStart()
    {
        base.NetworkStart();
        _pathMovement.PathCompleted += PathCompleted;
        _timeTillReady = 0;
        _timeTillAttack = 0;
        _pendingLock = null;
    }

    /// <summary>
    /// A negative value stops any pending hit, and 10 seconds of recovery block Update.
    /// </summary>
    public void OnDead()
    {
        _timeTillAttack = -1;
        _timeTillReady = 10f;
    }

    public void Update()
    {
        // Recovery blocks the attack countdown entirely.
        if (_timeTillReady > 0)
        {
            _timeTillReady -= Time.deltaTime;

            return;
        }

        if (_timeTillAttack > 0)
        {
            _timeTillAttack -= Time.deltaTime;

            if (_timeTillAttack <= 0)
            {
                // With no lock, the attack aims at a point 2 units ahead of the creature and 1
                // unit up.
                Vector3 position = _transform.position;
                Transform targetTransform = _pathMovement.TargetLock;
                if (targetTransform != null)
                {
                    _attackBehavior.AttackClient(targetTransform.position, targetTransform.gameObject.GetComponentByInterface<IVelocityProvider>().GetVelocity(), true);
                }
                else
                {
                    _attackBehavior.AttackClient(position + _transform.forward * 2 + Vector3.up, Vector3.zero, true);
                }
                _timeTillReady = 1.0f;
                _pathMovement.TargetLock = null;
                _pathMovement.DirectionLock = null;
            }
        }
    }

    [uLink.RPC]
    public void SP(Vector3[] items, byte urgency, float startTime)
    {
        if (uLink.Network.isServer)
        {
            return;
        }

        var path = new List<Vector3>(items);
        // The server time becomes a local delay; for example, a start of 100.3 with server time
        // 100.1 starts the path 0.2 seconds after the current Time.time.
        var pathTime = startTime - GetNetworkTime();
        _pathMovement.SetNewPath(path, (EAIIntentionUrgency)urgency, Time.time + pathTime);
    }

    /// <summary>
    /// Logs how far the path's first point is from where the mover would be at startTime, and
    /// restores the mover's state afterward.
    /// </summary>
    private void CheckPath(Vector3[] items, float startTime)
    {
        _pathMovement.BackupState();
        _pathMovement.UpdateToTime(startTime);
        Debug.Log("Expected position: " + items[0] + " Actual: " + _pathMovement.GetState().Position + " delta " + (items[0] - _pathMovement.GetState().Position).magnitude.ToString("F"));
        _pathMovement.LoadState();
    }

    [uLink.RPC]
    public void A(byte message)
    {
        // Ignored on the server and while attacking or recovering. Alerted clears resting and
        // fires the "Alert" trigger, Eating sets resting, Idle clears it, and any other value does
        // nothing.
        if (uLink.Network.isServer || _timeTillAttack > 0 || _timeTillReady > 0)
        {
            // Server doesn't need to respond to these states
            return;
        }
        var state = (EAIStateMessage)message;
        switch (state)
        {
            case (EAIStateMessage.Alerted):
                _animationInputs.SetResting(false);
                _animationInputs.SetTrigger("Alert");
                break;
            case (EAIStateMessage.Eating):
                _animationInputs.SetResting(true);
                break;
            case (EAIStateMessage.Idle):
                _animationInputs.SetResting(false);
                break;
            default:
                break;
        }
    }

    [uLink.RPC]
    public void AT(uLink.NetworkViewID viewId, Vector3 stopPoint, Vector3 targetVector, float time)
    {
        // Data contents:
        // Velocity
        // Transform
        // timeToStopPointReuired to end
        // time of player at end time
        // calculate the start time of this animation (required delay)

        var playerNetworkView = Singleton<HNetworkManager>.Instance.FindView(viewId);
        if (playerNetworkView == null)
        {
            return;
        }
        // Returns early if the view is not found, so no attack is scheduled.
        _timeTillAttack = time - GetNetworkTime();

        if (LockOnArrival)
        {
            _pendingLock = playerNetworkView.transform;
        }

        _animationInputs.AttackAtTime(Time.time + _timeTillAttack);
        // Arrival is scheduled AttackArrivalDelay before the hit, so the creature stops before the
        // blow lands.
        _pathMovement.StopAtPoint(stopPoint, EAIIntentionUrgency.Leap, Time.time + _timeTillAttack - AttackArrivalDelay);
        _pathMovement.DirectionLock = Quaternion.LookRotation(targetVector.normalized);
        _attackBehavior.BeginConstantAttack();
        _animationInputs.ClearResting();
    }

    public float GetNetworkTime()
    {
        return (float)uLink.NetworkTime.serverTime;
    }

    [uLink.RPC]
    public void ATR(uLink.NetworkViewID viewId, Vector3[] path, float pathStartTime, float timeTillAttack)
    {
        var playerNetworkView = Singleton<HNetworkManager>.Instance.FindView(viewId);
        if (playerNetworkView == null)
        {
            return;
        }
        // Both absolute times become local delays, as in SP.
        _timeTillAttack = timeTillAttack - GetNetworkTime();
        var pathTime = pathStartTime - GetNetworkTime();

        if (LockOnArrival)
        {
            _pendingLock = playerNetworkView.transform;
        }

        _animationInputs.AttackAtTime(Time.time + _timeTillAttack);

        _pathMovement.SetNewPath(path.ToList(), EAIIntentionUrgency.Leap, Time.time + pathTime);
        _animationInputs.ClearResting();
    }

    private void PathCompleted(bool success)
    {
        if (gameObject == null)
        {
            return;
        }

        // The pending lock takes effect only when a path ends, so the creature faces the target
        // only after it arrives.
        if (_pendingLock != null)
        {
            _pathMovement.TargetLock = _pendingLock;
            _pendingLock = null;
        }

        // We can stop any outstanding attack
        if (_attackBehavior != null)
        {
            _attackBehavior.EndConstantAttack();
        }
    }

    public void OnDestroy()
    {
        if (_pathMovement)
        {
            _pathMovement.PathCompleted -= PathCompleted;
        }
    }
}
