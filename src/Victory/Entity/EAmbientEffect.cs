/// <summary>
/// Ambient effect kinds, valued from Burning = 0 in declaration order.
/// </summary>
public enum EAmbientEffect
{
    Burning,
    Cold,
    Health,
    Heat,
    Poison,
    Radiation,
    Suffocation
}
