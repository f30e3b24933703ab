/// <summary>
/// Names the kinds of effect a climate effector can apply, with None first and so the default
/// value.
/// </summary>
public enum EClimateEffectorEffectType
{
    None,
    Sun,
    Raycast,
    LocalWind
}
