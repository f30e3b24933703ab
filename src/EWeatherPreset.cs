/// <summary>
/// Eight weather presets with explicit values, from Clear at zero to AmbientDust at seven.
/// </summary>
public enum EWeatherPreset
{
	Clear = 0,
	Rain = 1,
	Sandstorm = 2,
	Fog = 3,
	Overcast = 4,
	Snow = 5,
	Blizzard = 6,
	AmbientDust = 7
}
