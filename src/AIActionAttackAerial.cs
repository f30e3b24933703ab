/*
 * Steers a flying creature straight at a tracked target on every think and triggers the combat
 * adapter once it is close enough. Initialize must run first: it fetches both adapters and marks
 * the action Impossible if either is missing. SetData then supplies the target and restarts the
 * clock. Think ends the action as Impossible when the target object is gone or 20 seconds have
 * passed. It ends it as Completed once the target's health reads zero or less.
 */
using UnityEngine;

/// <summary>
/// Dive at a target from the air and strike it with the combat adapter when in range, giving up after a while.
/// </summary>
public class AIActionAttackAerial : AIBaseAction, IAIIntention, IIntentionAttack
{
    private const float TimeLimit = 20f;

    private AIControlAdapterAerialMovement _moveAdapter;
    private IAIControlCombatAdapter _combatAdapter;
    private ITrackedObject _target;
    private float _timer;

    public AIActionAttackAerial()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _moveAdapter = _entity.GetComponent<AIControlAdapterAerialMovement>();
        _combatAdapter = _entity.gameObject.GetComponentByInterface<IAIControlCombatAdapter>();
        _timer = 0f;
        // The movement adapter is a Unity component, so its truth test also treats a destroyed
        // component as missing. The combat adapter is an interface reference, so it gets a plain
        // null check.
        if (!_moveAdapter || _combatAdapter == null)
        {
            Debug.LogError("Creature did not have an aerial movement and combat adapter!");
            _status = EAIActionStatus.Impossible;
        }
    }

    public void SetData(ITrackedObject target)
    {
        // The first test catches a plain null reference. The second catches an object that reports
        // itself equal to null, as destroyed Unity objects do.
        if (Equals(target, null) || target.Equals(null))
        {
            _status = EAIActionStatus.Impossible;
            return;
        }
        _target = target;
        _timer = 0f;
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        if (_status != EAIActionStatus.Running)
        {
            return EThinkSpeed.Normal;
        }

        // The clock only advances on running thinks. With 0.5 s per think, the 41st think brings
        // the timer to 20.5, which passes the 20 s limit and gives up.
        _timer += deltaTime;
        if (_target.GetGameObject() == null || _timer > TimeLimit)
        {
            _moveAdapter.Stop();
            _status = EAIActionStatus.Impossible;
            return EThinkSpeed.Normal;
        }

        var stats = _target.GetEntityStats();
        // A target with no stats or no health effect never counts as dead here, so only its
        // disappearance or the time limit ends the chase.
        var health = stats == null ? null : stats.GetFluidEffect(EEntityFluidEffectType.Health);
        if (health != null && health.GetValue() <= 0)
        {
            _moveAdapter.Stop();
            _status = EAIActionStatus.Completed;
            return EThinkSpeed.Frame;
        }

        var targetPosition = _target.GetCachedPosition();
        // Controls are cleared on every think so the previous frame's flap or drop does not
        // linger; the aim then follows the target's cached position.
        _moveAdapter.ResetControls();
        _moveAdapter.SetAimTarget(targetPosition);
        _moveAdapter.FlyForward();
        // The creature drops only when the target is strictly below it. A target at the same
        // height or above makes it flap.
        if (targetPosition.y < _entity.transform.position.y)
        {
            _moveAdapter.Drop();
        }
        else
        {
            _moveAdapter.Flap();
        }

        if (_combatAdapter.CanAttack(_target) && Vector3.Distance(_entity.transform.position, targetPosition) <= _combatAdapter.Range)
        {
            _combatAdapter.AttackTarget(_target);
        }

        return EThinkSpeed.Frame;
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Timer:{0}/{1}", _timer.ToString("F"), TimeLimit.ToString("F"));
    }
}
