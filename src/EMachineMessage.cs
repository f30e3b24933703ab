/// <summary>
/// Kinds of machine message: broken, fixed, speed and temperature.
/// </summary>
public enum EMachineMessage
{
	Broken,
	Fixed,
	Speed,
	Temperature
}
