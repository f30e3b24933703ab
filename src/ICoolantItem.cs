/*
 * Coolant item exposing speed, temperature and a measurement unit string.
 */
using UnityEngine;

public interface ICoolantItem
{
	float GetCoolantSpeed();
	float GetCoolantTemperature();

	string GetMeasurementUnit();
}
