/// <summary>
/// Settings for one impact multiplier; its fields mirror the parameters of
/// IEntityFluidEffect.AddImpactMultiplier.
/// </summary>
public struct FluidEffectImpactMultiplier
{
	public float Value;

	public bool Compounding;

	public bool ApplyPositive;

	public bool ApplyNegative;

	public float MinValue;

	public float MaxValue;
}
