/*
 * Vehicle controller: driver, sleep and empty state, engine and gearbox flags, kit check and fuel
 * rate.
 */
using UnityEngine;

public interface IVehicleController
{
	bool HasDriver();

	GameObject GetDriver();

	bool IsSleeping();

	bool IsEmpty();

	void EnsureEmpty();

	void SetHasEngine(bool p);

	void SetHasGearbox(bool p);

	bool IsKittedOut();

	void SetSecondsPerFuel(float value);
}
