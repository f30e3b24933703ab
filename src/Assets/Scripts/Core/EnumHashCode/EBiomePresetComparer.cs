/*
 * Compares EBiomePreset values with == and hashes each by its integer value.
 */
using System.Collections.Generic;

public class EBiomePresetComparer : IEqualityComparer<EBiomePreset>
{
	public bool Equals(EBiomePreset x, EBiomePreset y)
	{
		return x == y;
	}

	public int GetHashCode(EBiomePreset obj)
	{
		return (int)obj;
	}
}
