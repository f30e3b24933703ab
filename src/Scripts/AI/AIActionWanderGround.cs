/*
 * Keeps a ground entity wandering by choosing random points on the terrain near it and running a
 * navigate child to each. Think creates the child on demand, forwards ticks while running, and
 * replaces the child after it completes or fails. When this action stops running, the child is
 * destroyed.
 */
using UnityEngine;

class AIActionWanderGround : AIBaseAction, IAIIntention, IIntentionWander
{
    



    public AIActionWanderGround() {}

    
    public override EThinkSpeed Think(float deltaTime)
    {
        if (_status == EAIActionStatus.Running)
        {
            if (_childAction == null)
            {
                _childAction = GetRandomExploreAction();
                if (_childAction == null)
                {
                    // if cant get anything to do -> wait until next frame
                    return EThinkSpeed.Frame;
                }
            }

            var thinkSpeed = _childAction.Think(deltaTime);

            switch (_childAction.GetStatus())
            {
                case EAIActionStatus.Impossible:
                    DestroyAction(_childAction);
                    _childAction = null;
                    // Failure returns Normal and completion returns Frame; both leave the slot
                    // empty so the next Think picks a fresh point.
                    return EThinkSpeed.Normal;
                case EAIActionStatus.Completed:
                    DestroyAction(_childAction);
                    _childAction = null;
                    return EThinkSpeed.Frame;
                case EAIActionStatus.Running:
                    return thinkSpeed;
                default: 
                    return EThinkSpeed.Frame;
            }
        }
        DestroyAction(_childAction);
        _childAction = null;

        return EThinkSpeed.Normal;
    }

    protected override string GetDebugMessage()
    {
        return string.Empty;
    }

    private IAIIntention GetRandomExploreAction()
    {
        var pos = _entity.TrackedObject.GetCachedPosition();

        // Integer Random.Range gives X and Z offsets from -100 to 99; Y is then set to the terrain
        // height there, with no altitude added.
        var potentialDestination = pos + new Vector3(Random.Range(-100, 100), 500, Random.Range(-100, 100));
        potentialDestination = new Vector3(potentialDestination.x, _entity.HeightTester.GetHeightAt(potentialDestination.xz()), potentialDestination.z);
        
        var navigateAction = CreateAction<IIntentionNavigate>();
        if (navigateAction == null)
        {
            return null;
        }
        
        navigateAction.SetData(potentialDestination, 2, EAIIntentionUrgency.Normal);
        return navigateAction;
    }
}
