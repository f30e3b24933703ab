/*
 * Hands the chase itself to the ground movement adapter and lets the combat adapter strike
 * whenever the target is within reach. Initialize subscribes to the adapter's TargetKilled event,
 * which sets a flag that the next think reads; OnDestroy unsubscribes. Think checks for death
 * first. Otherwise it gives up after 60 seconds, when the target object disappears, or when the
 * target is more than 80 units away. Otherwise it re-issues the chase order only when the adapter
 * is in neither of its two attack states.
 */
using UnityEngine;

/// <summary>
/// Chase a target with the ground movement adapter and strike it with the combat adapter when in range, until it dies.
/// </summary>
public class AIActionAttackGround : AIBaseAction, IAIIntention, IIntentionAttack
{
    private const float GiveUpDistance = 80f;
    private const float TimeLimit = 60f;

    private IAIControlAdapter _moveAdapter;
    private IAIControlCombatAdapter _combatAdapter;
    private ITrackedObject _target;
    private bool _targetKilled;
    private float _timer;

    public AIActionAttackGround()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _moveAdapter = _entity.gameObject.GetComponentByInterface<IAIControlAdapter>();
        _combatAdapter = _entity.gameObject.GetComponentByInterface<IAIControlCombatAdapter>();
        _targetKilled = false;
        _timer = 0f;
        // Returning here skips the event subscription, which is why OnDestroy checks for null
        // before unsubscribing. A missing combat adapter does not fail the action; Think then only
        // chases.
        if (_moveAdapter == null)
        {
            Debug.LogError("No movement adapter found on entity in AIActionAttackGround!");
            _status = EAIActionStatus.Impossible;
            return;
        }
        _moveAdapter.TargetKilled += OnTargetKilled;
    }

    public void SetData(ITrackedObject target)
    {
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

        // Death is tested before the time and distance limits. A kill seen on the same think as
        // the timeout therefore ends as Completed, not Impossible.
        if (_targetKilled || TargetHealth() <= 0)
        {
            _moveAdapter.Stop();
            _status = EAIActionStatus.Completed;
            return EThinkSpeed.Frame;
        }

        _timer += deltaTime;
        var targetObject = _target.GetGameObject();
        if (targetObject == null || _timer > TimeLimit
            || Vector3.Distance(_entity.transform.position, _target.GetCachedPosition()) > GiveUpDistance)
        {
            _moveAdapter.Stop();
            _status = EAIActionStatus.Impossible;
            return EThinkSpeed.Normal;
        }

        // A chase or ranged setup already under way is left alone. Any other state, such as after
        // the adapter stopped, gets a fresh attack order.
        if (_moveAdapter.State != EGroundMovementState.AttackChase && _moveAdapter.State != EGroundMovementState.RangeAttackSetup)
        {
            _moveAdapter.AttackTarget(targetObject);
        }

        // The reach check measures 3D distance to the cached position, independent of what the
        // movement adapter is doing.
        if (_combatAdapter != null && _combatAdapter.CanAttack(_target)
            && Vector3.Distance(_entity.transform.position, _target.GetCachedPosition()) <= _combatAdapter.Range)
        {
            _combatAdapter.AttackTarget(_target);
        }

        return EThinkSpeed.Frame;
    }

    public override void OnDestroy()
    {
        if (_moveAdapter != null)
        {
            _moveAdapter.TargetKilled -= OnTargetKilled;
        }
        _target = null;
        base.OnDestroy();
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Timer:{0}", _timer.ToString("F"));
    }

    private void OnTargetKilled()
    {
        _targetKilled = true;
    }

    /// <summary>
    /// Missing stats or health read as 1, so such a target never dies by this test. For it, only
    /// the TargetKilled event, a vanished object, the time limit or the distance limit ends the
    /// action.
    /// </summary>
    private float TargetHealth()
    {
        var stats = _target.GetEntityStats();
        if (stats == null)
        {
            return 1f;
        }
        var health = stats.GetFluidEffect(EEntityFluidEffectType.Health);
        return health == null ? 1f : health.GetValue();
    }
}
