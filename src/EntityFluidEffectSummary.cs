/// <summary>
/// Snapshot of one fluid effect: its type, current value and velocity.
/// </summary>
public struct EntityFluidEffectSummary
{
	public EEntityFluidEffectType Type;

	public float Value;

	public float Velocity;
}
