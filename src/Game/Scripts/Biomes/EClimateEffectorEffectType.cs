public enum EClimateEffectorEffectType
{
    Sun,
    Raycast,
    LocalWind
}
