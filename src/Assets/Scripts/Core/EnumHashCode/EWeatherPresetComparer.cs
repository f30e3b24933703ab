/*
 * Equality comparer for EWeatherPreset that uses == and hashes each preset as its integer.
 */
using System.Collections.Generic;

public class EWeatherPresetComparer : IEqualityComparer<EWeatherPreset>
{
	public bool Equals(EWeatherPreset x, EWeatherPreset y)
	{
		return x == y;
	}

	public int GetHashCode(EWeatherPreset obj)
	{
		return (int)obj;
	}
}
