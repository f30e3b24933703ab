using UnityEngine;

/// <summary>
/// Lowest priority root of flying creatures: wander about at the motor's desired altitude, or fly to a point given explicitly.
/// </summary>
public class AIActionExploreAerial : AIActionExploreBase
{
    private CharacterMotorAerialSimple _motor;

    public AIActionExploreAerial()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _motor = _entity.GetComponent<CharacterMotorAerialSimple>();
    }

    protected override IAIIntention GetExploreAction()
    {
        if (!_hasExplicitTarget)
        {
            return CreateAction<IIntentionWander>();
        }

        var navigateAction = CreateAction<IIntentionNavigate>();
        // Without a motor the altitude is 0 and the explicit point is used as given. The point is
        // reached within 5 units.
        var altitude = _motor ? _motor.DesiredAltitude : 0f;
        navigateAction.SetData(_explicitTarget + Vector3.up * altitude, 5, EAIIntentionUrgency.Normal);
        return navigateAction;
    }
}
