/*
 * Equality comparer for EInteractionVerb that uses == and hashes each verb as its integer.
 */
using System.Collections.Generic;

public class EInteractionVerbComparer : IEqualityComparer<EInteractionVerb>
{
	public bool Equals(EInteractionVerb x, EInteractionVerb y)
	{
		return x == y;
	}
	public int GetHashCode(EInteractionVerb obj)
	{
		return (int)obj;
	}
}
