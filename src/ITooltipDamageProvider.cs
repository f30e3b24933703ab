/// <summary>
/// Supplies a float damage for tooltips.
/// </summary>
public interface ITooltipDamageProvider
{
	float GetDamage();
}
