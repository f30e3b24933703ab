/// <summary>
/// Lists the movement states of a ground AI, with Idle first and so the default value.
/// </summary>
public enum EGroundMovementState
{
    Idle,
    Wandering,
    AttackChase,
    RangeAttackSetup,
    Fleeing
}
