/*
 * Compares EHitboxItem values with == and hashes each by its integer value.
 */
using System.Collections.Generic;

public class EHitboxItemComparer : IEqualityComparer<EHitboxItem>
{
	public bool Equals(EHitboxItem x, EHitboxItem y)
	{
		return x == y;
	}
	public int GetHashCode(EHitboxItem obj)
	{
		return (int)obj;
	}
}
