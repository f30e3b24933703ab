/*
 * Equality comparer for EPooledObjectType that uses == and hashes each value as its integer.
 */
using System.Collections.Generic;


public class EPooledObjectTypeComparer : IEqualityComparer<EPooledObjectType>
{
	public bool Equals(EPooledObjectType x, EPooledObjectType y)
	{
		return x == y;
	}

	public int GetHashCode(EPooledObjectType obj)
	{
		return (int)obj;
	}
}
