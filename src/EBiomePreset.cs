/// <summary>
/// Lists biome presets; None is explicitly 0, so it is the enum's default value.
/// </summary>
public enum EBiomePreset
{
	None = 0,
	Arctic,
	ExtremeArctic,
	ExtremeDesert,
	Forest,
	HotDesert,
	Irradiated,
	SaltFlats,
	Savannah,
	StartingCoast,
	Wasteland,
	YellowForest
}
