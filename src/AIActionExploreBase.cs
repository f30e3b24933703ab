/*
 * Subclasses supply the child through GetExploreAction. Think creates it on demand, runs it, and
 * when it stops running for any reason destroys it and drops the explicit target, so later thinks
 * fall back to wandering. Priority is 2 while an explicit point is pending and 1 otherwise.
 */
using UnityEngine;

/// <summary>
/// Lowest priority root: wander about, or go to a point given explicitly; the subclasses say how.
/// </summary>
public abstract class AIActionExploreBase : AIBaseAction, IAIIntention, IIntentionExplore
{
    protected bool _hasExplicitTarget;
    protected Vector3 _explicitTarget;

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
        // The current child is dropped so the next think builds one toward the new point.
        DestroyAction(_childAction);
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        if (_childAction == null)
        {
            _childAction = GetExploreAction();
            // A null child means the subclass found no suitable intention; Think tries again on
            // the next call.
            if (_childAction == null)
            {
                return EThinkSpeed.Normal;
            }
        }

        var thinkSpeed = _childAction.Think(deltaTime);
        if (_childAction.GetStatus() != EAIActionStatus.Running)
        {
            DestroyAction(_childAction);
            // A failed trip to an explicit point is not retried; the point is dropped just as
            // after success.
            _hasExplicitTarget = false;
            return EThinkSpeed.Normal;
        }

        return thinkSpeed;
    }

    protected override string GetDebugMessage()
    {
        return _hasExplicitTarget ? string.Format("Explicit:{0}", _explicitTarget) : string.Empty;
    }

    protected abstract IAIIntention GetExploreAction();
}
