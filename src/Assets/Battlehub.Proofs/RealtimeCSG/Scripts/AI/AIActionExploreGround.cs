using UnityEngine;

/// <summary>
/// Lowest priority root: wander about, or walk to a point given explicitly.
/// </summary>
public class AIActionExploreGround : AIBaseAction, IAIIntention, IIntentionExplore
{
    private const float ExploreRange = 100f;

    private bool _hasExplicitTarget;
    private Vector3 _explicitTarget;

    public AIActionExploreGround()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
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
            _childAction = GetExploreAction();
            if (_childAction == null)
            {
                return EThinkSpeed.Normal;
            }
        }

        var thinkSpeed = _childAction.Think(deltaTime);
        switch (_childAction.GetStatus())
        {
            case EAIActionStatus.Impossible:
                DestroyAction(_childAction);
                _hasExplicitTarget = false;
                return EThinkSpeed.Normal;
            case EAIActionStatus.Completed:
                DestroyAction(_childAction);
                _hasExplicitTarget = false;
                return EThinkSpeed.Normal;
            default:
                return thinkSpeed;
        }
    }

    protected override string GetDebugMessage()
    {
        return _hasExplicitTarget ? string.Format("Explicit:{0}", _explicitTarget) : string.Empty;
    }

    private IAIIntention GetExploreAction()
    {
        if (!_hasExplicitTarget && _entity.GetIntentionMapping(typeof(IIntentionWander)) != null)
        {
            return CreateAction<IIntentionWander>();
        }

        if (_entity.GetIntentionMapping(typeof(IIntentionMove)) == null)
        {
            return null;
        }

        var destination = _explicitTarget;
        if (!_hasExplicitTarget)
        {
            var pos = _entity.transform.position;
            destination = pos + new Vector3(Random.Range(-ExploreRange, ExploreRange), 0, Random.Range(-ExploreRange, ExploreRange));
            destination.y = _entity.HeightTester.GetHeightAt(destination.xz());
        }

        var moveAction = CreateAction<IIntentionMove>();
        moveAction.SetData(destination, 2, EAIIntentionUrgency.Normal);
        return moveAction;
    }
}
