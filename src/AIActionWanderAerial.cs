/*
 * Keeps a flying entity wandering by repeatedly choosing a random nearby point at the motor's
 * desired altitude above terrain and running a navigate child toward it. Think creates the child
 * on demand and forwards ticks to it. It discards the child when it completes or fails, so the
 * next tick picks a new point.
 */
using UnityEngine;

class AIActionWanderAerial : AIBaseAction, IAIIntention, IIntentionWander
{
    private CharacterMotorAerialSimple _motor;
    public AIActionWanderAerial()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        // The motor supplies DesiredAltitude, which GetRandomExploreAction needs for every
        // destination.
        _motor = _entity.gameObject.GetComponent<CharacterMotorAerialSimple>();
        if (!_motor)
        {
            Debug.LogError("No motor found on entity in AIActionExploreAerial!");
        }
    }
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
                    // Failure returns Normal rather than the Frame returned on completion; either
                    // way a new point is chosen on the next Think.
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
        // Once the status leaves Running, any child is torn down.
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

            // Integer Random.Range gives X and Z offsets from -100 to 99; the 500 on Y is replaced
            // on the next line.
            var potentialDestination = pos + new Vector3(Random.Range(-100, 100), 500, Random.Range(-100, 100));

            potentialDestination = new Vector3(potentialDestination.x, _entity.HeightTester.GetHeightAt(potentialDestination.xz()) + _motor.DesiredAltitude, potentialDestination.z);
            
            // A NaN height makes the method return null, and Think waits a frame before trying
            // another point.
            if (float.IsNaN(potentialDestination.y))
            {
                return null;
            }

            var navigateAction = CreateAction<IIntentionNavigate>();
            if (navigateAction == null)
            {
                return null;
            }
            
            navigateAction.SetData(potentialDestination, 2, EAIIntentionUrgency.Normal);
            return navigateAction;
        
    }
    

}
