using UnityEngine;

/// <summary>
/// Lowest priority root of flying creatures: wander about at the motor's desired altitude, or fly to a point given explicitly.
/// </summary>
public class AIActionExploreAerial : AIBaseAction, IAIIntention, IIntentionExplore
{
    private CharacterMotorAerialSimple _motor;
    private bool _hasExplicitTarget;
    private Vector3 _explicitTarget;

    public AIActionExploreAerial()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _motor = _entity.GetComponent<CharacterMotorAerialSimple>();
        _hasExplicitTarget = false;
    }

    public float GetPriority()
    {
        return _hasExplicitTarget ? 2f : 1f;
    }

    public void GainFocus()
    {
        _status = EAIActionStatus.Running;
    }

    public void LoseFocus()
    {
        DestroyAction(_childAction);
    }

    public void ExplicitExplore(Vector3 position)
    {
        _explicitTarget = position;
        _hasExplicitTarget = true;
        DestroyAction(_childAction);
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        if (_childAction == null)
        {
            if (_hasExplicitTarget)
            {
                var navigateAction = CreateAction<IIntentionNavigate>();
                var altitude = _motor ? _motor.DesiredAltitude : 0f;
                navigateAction.SetData(_explicitTarget + Vector3.up * altitude, 5, EAIIntentionUrgency.Normal);
                _childAction = navigateAction;
            }
            else
            {
                _childAction = CreateAction<IIntentionWander>();
            }
        }

        var thinkSpeed = _childAction.Think(deltaTime);
        if (_childAction.GetStatus() != EAIActionStatus.Running)
        {
            DestroyAction(_childAction);
            _hasExplicitTarget = false;
            return EThinkSpeed.Normal;
        }

        return thinkSpeed;
    }

    protected override string GetDebugMessage()
    {
        return _hasExplicitTarget ? string.Format("Explicit:{0}", _explicitTarget) : string.Empty;
    }
}
