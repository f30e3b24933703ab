/*
 * Compares EEntityFluidEffectType keys with == and hashes by integer; EntityStats uses it for its
 * fluid effects.
 */
using System.Collections.Generic;

public class EEntityFluidEffectTypeComparer : IEqualityComparer<EEntityFluidEffectType>
{
    public bool Equals(EEntityFluidEffectType x,EEntityFluidEffectType y)
    {
        return x == y;
    }
    public int GetHashCode(EEntityFluidEffectType obj)
    {
        return (int)obj;
    }
}
