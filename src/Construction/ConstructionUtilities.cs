/*
 * Converts world positions and rotations to integer grid keys and back. Positions snap to a
 * quarter-metre grid. They pack into a long by offsetting each axis by GRID_MAX and combining the
 * axes in base UNSIGNED_GRID_MAX. The 40 m ownership grid packs x and z into an int the same way.
 * Rotations snap to 90° steps and pack into an sbyte key of x + 4y + 16z steps.
 * GetRemovalPointFromAttachmentData combines these with ConstructionManager's attachment-point
 * table.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class ConstructionUtilities
{
	// 400000 x 400000 x 400000 grid

	public const int   GRID_SLICES = 4; // How many units to a meter

	public const float GRID_SIZE = 1f / GRID_SLICES; // 0.25
	public const long  GRID_MAX = 100000L * GRID_SLICES; // 400,000

	/// <summary>
	/// 800,000 steps per axis after the offset.
	/// </summary>
	public const long UNSIGNED_GRID_MAX = GRID_MAX * 2;
	/// <summary>
	/// 6.4 × 10^11, the multiplier for the z axis.
	/// </summary>
	public const long UNSIGNED_GRID_MAX_SQUARED = UNSIGNED_GRID_MAX * UNSIGNED_GRID_MAX;

	public const int ROTATION_INTERVAL = 90;
	public const sbyte ROTATION_AXIS_STEPS = 360 / ROTATION_INTERVAL; // 4
	public const sbyte ROTATION_AXIS_STEPS_SQUARED = ROTATION_AXIS_STEPS * ROTATION_AXIS_STEPS; // 16

	// Ownership grid this has a grid size of (40 x 40) meter positions.

	public const float OWNERSHIP_GRID_SIZE = 40f;
	/// <summary>
	/// Offset of 2500 cells. 2500 × 40 m covers ±100,000 m on each axis.
	/// </summary>
	public const int OWNERSHIP_GRID_MAX = 2500;
	public const int OWNERSHIP_UNSIGNED_GRID_MAX = OWNERSHIP_GRID_MAX * 2;
	/// <summary>
	/// 5000 × 5000 = 25,000,000 cells.
	/// </summary>
	public const int OWNERSHIP_UNSIGNED_GRID_MAX_SQUARED = OWNERSHIP_UNSIGNED_GRID_MAX * OWNERSHIP_UNSIGNED_GRID_MAX;

	/// <summary>
	/// Rounds each Euler angle to the nearest multiple of 90. For example, 100° becomes 1.11, which
	/// rounds to 1 and gives 90°.
	/// </summary>
	public static Quaternion QuantizeRotation(Quaternion rotation)
	{
		Vector3 euler = rotation.eulerAngles;
		euler.x = Mathf.Round(euler.x / ROTATION_INTERVAL) * ROTATION_INTERVAL;
		euler.y = Mathf.Round(euler.y / ROTATION_INTERVAL) * ROTATION_INTERVAL;
		euler.z = Mathf.Round(euler.z / ROTATION_INTERVAL) * ROTATION_INTERVAL;
		rotation.eulerAngles = euler;
		return rotation;
	}

	/// <summary>
	/// Quantize's a position between a 1/4 (0.25) increment
	/// </summary>
	public static Vector3 QuantizePosition(Vector3 position)
	{
		return new Vector3(
			QuantiseFloat(position.x),
			QuantiseFloat(position.y),
			QuantiseFloat(position.z)
		);
	}

	/// <summary>
	/// Snaps x and z to whole metres but y to quarter metres.
	/// </summary>
	public static Vector3 QuantizeSeedPosition(Vector3 position)
	{
		return new Vector3(
			QuantiseFloatByMeter(position.x),
			QuantiseFloat(position.y),
			QuantiseFloatByMeter(position.z)
		);
	}

	/// <summary>
	/// Quantizes a value into 1/4s (0.25)
	/// </summary>
	public static float QuantiseFloat(float value)
	{
		// For example, 1.13 × 4 = 4.52, which rounds to 5 and gives 1.25. RoundToInt rounds halves
		// to even, so 0.125 becomes 0.5 and then 0.
		return Mathf.RoundToInt(value * GRID_SLICES) / (float) GRID_SLICES;
	}

	public static float QuantiseFloatByMeter(float value)
	{
		return Mathf.RoundToInt(value);
	}

	/// <summary>
	/// Retrieves a key containing a range of 40meters x 40meters the key contains an offset to account for whether the
	/// value is positive or negative.
	/// </summary>
	public static int GetOwnershipCell(this Vector3 position)
	{
		// Uses floor, so negative coordinates fall into the lower cell. For example, (50, y, -10)
		// gives x = 1 + 2500 = 2501 and z = -1 + 2500 = 2499, so the key is 2501 + 2499 × 5000 =
		// 12,497,501.
		return Mathf.FloorToInt(position.x / OWNERSHIP_GRID_SIZE) + OWNERSHIP_GRID_MAX + (Mathf.FloorToInt(position.z / OWNERSHIP_GRID_SIZE) + OWNERSHIP_GRID_MAX) * OWNERSHIP_UNSIGNED_GRID_MAX;
	}

	public static Vector2 GetOwnershipCellMax(int cell)
	{
		// Adding 1 steps x up one cell and adding 5000 steps z up one, so the next cell's minimum
		// corner is this cell's maximum. Cell 12,497,501 spans (40, -40) to (80, 0).
		return GetOwnershipCellMin(cell + 1 + OWNERSHIP_UNSIGNED_GRID_MAX);
	}

	public static Vector2 GetOwnershipCellMin(int cell)
	{
		return ((new Vector2(cell % OWNERSHIP_UNSIGNED_GRID_MAX, cell / OWNERSHIP_UNSIGNED_GRID_MAX % OWNERSHIP_UNSIGNED_GRID_MAX) - new Vector2(OWNERSHIP_GRID_MAX, OWNERSHIP_GRID_MAX)) * OWNERSHIP_GRID_SIZE);
	}

	/// <summary>
	/// Retrieves a key for the 1/4 meter grid cell of a position, the key contains an offset to account for whether the
	/// value is positive or negative.
	/// </summary>
	public static long GetCell(this Vector3 position)
	{
		// Rounds to the nearest quarter-metre point rather than flooring. For example, x = 0.3
		// gives 1.2, which rounds to 1, plus 400,000 is 400,001. Adding the long GRID_MAX makes
		// the sums long, so the z term, up to about 5 × 10^17, does not overflow.
		return Mathf.RoundToInt(position.x * GRID_SLICES) + GRID_MAX + (Mathf.RoundToInt(position.y * GRID_SLICES) + GRID_MAX) * UNSIGNED_GRID_MAX + (Mathf.RoundToInt(position.z * GRID_SLICES) + GRID_MAX) * UNSIGNED_GRID_MAX_SQUARED;
	}

	public static long GetCellOffsetRaw(Vector3 position)
	{
		// Rounds each axis to a whole number without scaling by GRID_SLICES, so one input unit is
		// one grid step in the key.
		return Mathf.RoundToInt(position.x) + GRID_MAX + (Mathf.RoundToInt(position.y) + GRID_MAX) * UNSIGNED_GRID_MAX + (Mathf.RoundToInt(position.z) + GRID_MAX) * UNSIGNED_GRID_MAX_SQUARED;
	}

	public static StructureCell GetStructureCell(Vector3 position)
	{
		return new StructureCell(Mathf.RoundToInt(position.x * GRID_SLICES), Mathf.RoundToInt(position.y * GRID_SLICES), Mathf.RoundToInt(position.z * GRID_SLICES));
	}

	public static long GetCell(StructureCell position)
	{
		return position.x + GRID_MAX + (position.y + GRID_MAX) * UNSIGNED_GRID_MAX + (position.z + GRID_MAX) * UNSIGNED_GRID_MAX_SQUARED;
	}

	/// <summary>
	/// Rounds each axis to whole metres before scaling, so x, y and z keys land on every fourth
	/// grid step.
	/// </summary>
	public static long GetSeedCell(Vector3 position)
	{
		return Mathf.RoundToInt(position.x)*GRID_SLICES + GRID_MAX + (Mathf.RoundToInt(position.y)*GRID_SLICES + GRID_MAX)*UNSIGNED_GRID_MAX + (Mathf.RoundToInt(position.z)*GRID_SLICES + GRID_MAX)*UNSIGNED_GRID_MAX_SQUARED;
	}

	/// <summary>
	/// Assuming a quantized rotation this function will return its rotation key
	/// </summary>
	public static sbyte GetRotationKey(Quaternion rotation)
	{
		Vector3 euler = rotation.eulerAngles;

		// Adds x steps, y steps × 4 and z steps × 16, so each step count must be 0–3 for the key
		// to decode with GetQuaternionFromKey.
		return (sbyte)(Mathf.RoundToInt(Mathfx.Clamp360(euler.x + 1) / ROTATION_INTERVAL) + (Mathf.RoundToInt(Mathfx.Clamp360(euler.y) / ROTATION_INTERVAL)) * ROTATION_AXIS_STEPS + (Mathf.RoundToInt(Mathfx.Clamp360(euler.z) / ROTATION_INTERVAL)) * ROTATION_AXIS_STEPS_SQUARED);
	}

	public static Vector3 GetVectorFromCell(this long key)
	{
		// Inverse of GetCell. It returns the grid point in metres, so key 400,001 on x decodes to
		// (400,001 − 400,000) / 4 = 0.25.
		return ((new Vector3(key % UNSIGNED_GRID_MAX, key / UNSIGNED_GRID_MAX % UNSIGNED_GRID_MAX, key / UNSIGNED_GRID_MAX_SQUARED % UNSIGNED_GRID_MAX) - new Vector3(GRID_MAX, GRID_MAX, GRID_MAX)) / GRID_SLICES);
	}

	public static Vector3 GetVectorFromCell(StructureCell cell)
	{
		return GetVectorFromCell(GetCell(cell));
	}

	public static Quaternion GetQuaternionFromKey(sbyte key)
	{
		// For example, key 4 gives x = 4 % 4 = 0, y = 4 / 4 % 4 = 1 (90°) and z = 4 / 16 % 4 = 0,
		// which is Euler (0, 90, 0).
		return Quaternion.Euler((key % ROTATION_AXIS_STEPS)*ROTATION_INTERVAL, (key/ROTATION_AXIS_STEPS % ROTATION_AXIS_STEPS)*ROTATION_INTERVAL, (key/ROTATION_AXIS_STEPS_SQUARED % ROTATION_AXIS_STEPS)*ROTATION_INTERVAL);
	}

	/// <summary>
	/// Finds the prefab's first RemovalPoint attachment point and moves it into world space. It
	/// then returns that position's cell only if ConstructionManager has a RemovalPoint registered
	/// there. On either failure it returns long.MaxValue, and logs unless suppressError is set.
	/// </summary>
	public static long GetRemovalPointFromAttachmentData(this AttachmentData attachmentData, bool suppressError = false)
	{
		AttachmentPoint? removalPointNull = null;
		List<AttachmentPoint> attachmentPoints = attachmentData.Prefab.GetAttachmentPoints();
		for (int i = 0; i < attachmentPoints.Count; i++)
		{
			AttachmentPoint attachmentPoint = attachmentPoints[i];
			if (attachmentPoint.Type == AttachmentPointTypeManager.Get("RemovalPoint"))
			{
				removalPointNull = attachmentPoint;

				break;
			}
		}
		if (!removalPointNull.HasValue)
		{
			if (!suppressError)
			{
				Debug.LogError("Failed to find valid removal point!");
			}

			return long.MaxValue;
		}

		// World position is the object position plus the object rotation applied to the local
		// offset, snapped to the quarter-metre grid.
		Vector3 position = QuantizePosition(attachmentData.ObjectPosition + attachmentData.ObjectRotation * removalPointNull.Value.Position);
		long cell = GetCell(position);
		// Needs the RemovalPoint type table in AttachmentPoints, which OnLevelLoadStart creates.
		if (!Singleton<ConstructionManager>.Instance.AttachmentPoints[AttachmentPointTypeManager.Get("RemovalPoint")].ContainsKey(cell))
		{
			if (!suppressError)
			{
				Debug.LogError("No removal point found at " + position);
				DebugHelper.DrawCube(position, Vector3.one * ConstructionUtilities.GRID_SIZE, Quaternion.identity, Color.red, 500f);
			}

			return long.MaxValue;
		}

		return cell;
	}

}
