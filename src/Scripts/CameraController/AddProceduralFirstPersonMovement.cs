/*
 * Holds a previous rotation and a public spring for angular rotation.
 */
using UnityEngine;

public class AddProceduralFirstPersonMovement
{
	private Quaternion _lastRotation;

	public SpringVector2 AngleRotSpring;
}
