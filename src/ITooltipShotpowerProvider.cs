/// <summary>
/// Supplies a float shot power for tooltips.
/// </summary>
public interface ITooltipShotpowerProvider
{
	float GetShotPower();
}
