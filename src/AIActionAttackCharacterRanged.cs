/*
 * Drives a ranged creature to face a tracked target and fire at it. SetData supplies the target
 * and Initialize fetches the combat and movement adapters from the entity. Think then runs every
 * frame, moving toward the target until the entity faces it, then attacking and marking the action
 * completed, or marking it impossible once the time limit passes.
 */
using UnityEngine;

/// <summary>
/// Turn to face a character and attack it, giving up after 5 seconds.
/// </summary>
class AIActionAttackCharacterRanged : AIBaseAction, IAIIntention, IIntentionAttack
{
    private AIControlAdapterCombatRanged _combatAdapter;
    
    private AIControlAdapterGroundMovement _moveAdapter;

    private ITrackedObject _target;

    private float _timer;
    private readonly float _timeLimit = 5f;
    
    public AIActionAttackCharacterRanged()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);

        _combatAdapter = _entity.GetComponent<AIControlAdapterCombatRanged>();
        _moveAdapter = _entity.GetComponent<AIControlAdapterGroundMovement>();
        _timer = 0f;

        if (!_combatAdapter || !_moveAdapter)
        {
            Debug.LogError("Creature did not have a combat and movement adapter!");
        }
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        if (_target == null || _target.Equals(null))
        {
            _status = EAIActionStatus.Impossible;
            return EThinkSpeed.Frame;
        }
        // Figure out if the entity is facing the target
        var targetPos = _target.GetCachedPosition();
        var forward = _entity.transform.forward;
        var forwardCurrent = _entity.TrackedObject.GetCachedPosition();
        // Points from the target back to the entity, so a dot below -0.75 means the entity's
        // forward lies within roughly 41 degrees of the direction to the target (cos 41° ≈ 0.75).
        var dirToTarget = (forwardCurrent - targetPos).normalized;
        
        var dot = Vector3.Dot(forward, dirToTarget);

        if (dot < -0.75f)
        {
            //Attack
            _combatAdapter.AttackTarget(_target);
            Success();
        }
        else
        {
            _moveAdapter.MoveTowards(targetPos, EAIIntentionUrgency.Urgent);
        }

        // The timer sums deltaTime across Think calls; at 0.1 per call it passes the 5-second
        // limit after about 51 calls.
        _timer+=deltaTime;
        if(_timer > _timeLimit)
        {
            _status = EAIActionStatus.Impossible;
        }
        
        return EThinkSpeed.Frame;
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Timer:{0}/{1}", _timer.ToString("F"), _timeLimit.ToString("F"));   
    }

    public void SetData(ITrackedObject target)
    {
        // Rejects null and targets that report equality with null; the status becomes impossible
        // and any earlier target is kept.
        if (Equals(target, null) || target.Equals(null))
        {
            _status = EAIActionStatus.Impossible;
            return;
        }

        _target = target;
    }
    
    
    private void Success()
    {
        _status = EAIActionStatus.Completed;
    }
}
