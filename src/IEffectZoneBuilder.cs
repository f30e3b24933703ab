/// <summary>
/// Supplies one IEntityEffect through GetEffect.
/// </summary>
public interface IEffectZoneBuilder
{
	IEntityEffect GetEffect();
}
