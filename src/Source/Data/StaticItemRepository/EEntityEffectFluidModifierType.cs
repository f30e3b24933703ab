/// <summary>
/// Fluid modifier kinds; AddValuePure is 0 and so the default.
/// </summary>
public enum EEntityEffectFluidModifierType
{
    AddValuePure,
    AddValueWithMods,
    Continuous,
    Equalibrium,
    ImpactMultiplier,
    ImpactOffset,
    SetValuePure
}
