/*
 * Vehicle motor: setters for torque, speed, traction and gears; crash control; and read-back of
 * grounding, wheels, normal, slip, RPM, velocity, input and output data.
 */
using UnityEngine;

public interface IVehicleMotor
{
	void SetThrottleTorque(float value);

	void SetSteerTorque(float value);

	void SetTopSpeed(float value);

	void SetTractionScale(float value);

	void SetGearCount(int value);

	void Crash();

	void StopCrash();

	bool IsGrounded();

	/// <summary>
	/// Takes an int wheel index.
	/// </summary>
	CustomWheelCollider GetWheel(int index);

	Vector3 GetNormal();

	VehicleOutputData GetOutputData();

	Transform GetTransform();

	void OnParkClampBreak();

	float GetLateralSlip();

	float GetLongnitudinalSlip();

	VehicleInputControl GetInputControl();

	float GetRearRPM();

	float GetFrontRPM();

	void SetPowered(bool powered);
	Vector3 GetVelocity();
}
