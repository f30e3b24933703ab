/// <summary>
/// Pairs a binary effect type with the float time at which it expires.
/// </summary>
public struct EntityBinaryEffectSummary
{
	public EEntityBinaryEffectType Type;

	public float ExpireTime;
}
