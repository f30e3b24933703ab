/// <summary>
/// Fuel item exposing burn speed, burn temperature and a measurement unit string.
/// </summary>
public interface IFuelItem
{
	float GetBurnSpeed();

	float GetBurnTemperature();

	string GetMeasurementUnit();
}
