/*
 * Compares EEntityBinaryEffectType keys with == and hashes by integer; EntityStats uses it for
 * binary effects.
 */
using System.Collections.Generic;

public class EEntityBinaryEffectTypeComparer : IEqualityComparer<EEntityBinaryEffectType>
{
	public bool Equals(EEntityBinaryEffectType x, EEntityBinaryEffectType y)
	{
		return x == y;
	}
	public int GetHashCode(EEntityBinaryEffectType obj)
	{
		return (int)obj;
	}
}
