/// <summary>
/// Supplies a float range for tooltips.
/// </summary>
public interface ITooltipRangeProvider
{
	float GetRange();
}
