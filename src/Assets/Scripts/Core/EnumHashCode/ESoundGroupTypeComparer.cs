/*
 * Equality comparer for ESoundGroupType that uses == and hashes each value as its integer.
 */
using System.Collections.Generic;

public class ESoundGroupTypeComparer : IEqualityComparer<ESoundGroupType>
{
	public bool Equals(ESoundGroupType x, ESoundGroupType y)
	{
		return x == y;
	}

	public int GetHashCode(ESoundGroupType obj)
	{
		return (int)obj;
	}
}
