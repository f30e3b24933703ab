/*
 * Works as a small state machine driven by Think. While the food still has positive health and the
 * creature has an attack intention, it runs an attack child. Otherwise it runs a navigate child
 * while more than 2 units away, and within 2 units it switches to eating for 10 seconds. A child
 * is created only when none is active, and a completed one is destroyed so a later think can
 * choose the next step. StartEating and StopEating keep the _eating flag and the ground adapter's
 * Eating or Idle state message in step. OnDestroy uses StopEating so an interrupted meal sends
 * Idle.
 */
using UnityEngine;

/// <summary>
/// Kill the food if it still lives, walk up to it, then eat for a while.
/// </summary>
public class AIActionCarnivoreEat : AIBaseAction, IAIIntention, IIntentionEat
{
    private const float EatDistance = 2f;
    private const float EatTime = 10f;

    private ITrackedObject _food;
    private float _eatTimer;
    private bool _eating;
    private IAIControlAdapter _adapter;
    private AIControlAdapterGroundMovement _groundAdapter;

    public AIActionCarnivoreEat()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _adapter = _entity.gameObject.GetComponentByInterface<IAIControlAdapter>();
        _groundAdapter = _entity.GetComponent<AIControlAdapterGroundMovement>();
        _eatTimer = 0f;
        _eating = false;
    }

    public void SetData(ITrackedObject foodItemToEat)
    {
        if (Equals(foodItemToEat, null) || foodItemToEat.Equals(null))
        {
            _status = EAIActionStatus.Impossible;
            return;
        }
        // SetData does not reset the eating flag or timer; Initialize does that.
        _food = foodItemToEat;
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        if (_status != EAIActionStatus.Running)
        {
            return EThinkSpeed.Normal;
        }

        // Food vanishing during the meal counts as success, while vanishing before eating began
        // makes the action Impossible. Status is set before StopEating, which still sees _eating
        // as true and sends Idle.
        if (_food.GetGameObject() == null)
        {
            _status = _eating ? EAIActionStatus.Completed : EAIActionStatus.Impossible;
            StopEating();
            return EThinkSpeed.Frame;
        }

        // Once eating, distance and the food's health are no longer checked; only the timer or
        // vanished food ends the meal. With 0.5 s thinks, the 20th think reaches 10 s and
        // completes.
        if (_eating)
        {
            _eatTimer += deltaTime;
            if (_eatTimer >= EatTime)
            {
                StopEating();
                _status = EAIActionStatus.Completed;
            }
            return EThinkSpeed.Normal;
        }

        if (_childAction == null)
        {
            var stats = _food.GetEntityStats();
            var health = stats == null ? null : stats.GetFluidEffect(EEntityFluidEffectType.Health);
            // Creatures with no attack mapping skip killing and go straight to reaching and eating
            // the food even if it still lives.
            if (health != null && health.GetValue() > 0 && _entity.GetIntentionMapping(typeof(IIntentionAttack)) != null)
            {
                var attackAction = CreateAction<IIntentionAttack>();
                attackAction.SetData(_food);
                _childAction = attackAction;
            }
            else if (Vector3.Distance(_entity.transform.position, _food.GetCachedPosition()) > EatDistance)
            {
                var navigateAction = CreateAction<IIntentionNavigateToMoving>();
                // The zero offset and the EatDistance tolerance bring the creature within 2 units
                // of the food as it moves.
                navigateAction.SetData(_food, Vector3.zero, EatDistance, EAIIntentionUrgency.Normal);
                _childAction = navigateAction;
            }
            else
            {
                StartEating();
                return EThinkSpeed.Normal;
            }
        }

        var thinkSpeed = _childAction.Think(deltaTime);
        switch (_childAction.GetStatus())
        {
            // Only the child is finished; this action stays Running. The Frame speed asks for a
            // prompt follow-up think, which chooses what comes next, for example navigating to or
            // eating the kill.
            case EAIActionStatus.Completed:
                DestroyAction(_childAction);
                return EThinkSpeed.Frame;
            // A failed attack or navigation fails the whole meal.
            case EAIActionStatus.Impossible:
                DestroyAction(_childAction);
                _status = EAIActionStatus.Impossible;
                return EThinkSpeed.Normal;
            default:
                return thinkSpeed;
        }
    }

    public override void OnDestroy()
    {
        if (_eating)
        {
            StopEating();
        }
        _food = null;
        base.OnDestroy();
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Eating:{0} {1}", _eating, _eatTimer.ToString("F"));
    }

    private void StartEating()
    {
        _eating = true;
        _eatTimer = 0f;
        if (_adapter != null)
        {
            _adapter.Stop();
        }
        if (_groundAdapter)
        {
            _groundAdapter.TriggerStateServer(EAIStateMessage.Eating);
        }
    }

    private void StopEating()
    {
        // Idle is sent only if a meal was in progress, so calling StopEating when not eating
        // changes nothing but the flag.
        if (_eating && _groundAdapter)
        {
            _groundAdapter.TriggerStateServer(EAIStateMessage.Idle);
        }
        _eating = false;
    }
}
