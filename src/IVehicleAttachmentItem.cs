/// <summary>
/// Vehicle attachment supplying a float damage multiplier.
/// </summary>
public interface IVehicleAttachmentItem
{
	float GetDamageMultiplier();
}
