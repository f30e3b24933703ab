/*
 * Compares ELootConfig values with == and hashes each by its integer value.
 */
using System.Collections.Generic;

public class ELootConfigComparer : IEqualityComparer<ELootConfig>
{
	public bool Equals(ELootConfig x, ELootConfig y)
	{
		return x == y;
	}
	public int GetHashCode(ELootConfig obj)
	{
		return (int)obj;
	}
}
