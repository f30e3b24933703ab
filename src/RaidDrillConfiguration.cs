/*
 * An asset, created from the Configuration menu, that holds raid drill tuning values. It stores
 * curves for heat, jamming and damage output, plus attachment geometry with integrity cast
 * offsets. It also holds loot drop offsets and the fuel, RPM, jam, damage and coolant multipliers.
 * It contains only data and no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Configuration/Raid Drill Server")]
public class RaidDrillConfiguration : ScriptableObject
{
	/// <summary>
	/// A layer bitmask with a single bit set: 4194304 = 1 &lt;&lt; 22, so only layer 22 is
	/// selected.
	/// </summary>
	public const int CastMask = 4194304;

	public const float CastDistance = 0.5f;

	public AnimationCurve RPMHeatCurve;

	[Header("Jamming")]
	public AnimationCurve JamChance;

	public AnimationCurve DamageOutput;

	[Header("Attachment")]
	public Vector3 DrillPoint;

	public float Radius;

	public List<Vector3> IntegrityCasts;

	[Header("Loot")]
	public Vector3 DrillbitDropOffset;

	public Vector3 MotorDropOffset;

	public Vector3 BaseDropOffset;

	[Header("Fuel")]
	public float FuelBurnMultiplier = 100f;

	public Vector2 RPMChaseSpeed = new Vector2(1f, 0.1f);

	public Vector2 RPMRange = new Vector2(10f, 100f);

	public float RPMHeatMultiplier = 500f;

	public float BaseHeatChaseSpeed = 5f;

	public float JamChanceMultiplier = 0.1f;

	public float JamChanceMinimum = 0.3f;

	public Vector2 JammedHeatChaseSpeed = new Vector2(1f, 1f);

	public float MinimumJamGap = 30f;

	[Header("Damage")]
	public float TimePerImpact = 10f;

	public float ArmorMultiplier = 0.1f;

	public Vector2 DamageRange = new Vector2(0.1f, 5f);

	[Header("Coolant")]
	public float CoolantBurnMultiplier = 1f;

	public float NoCoolantHeatMultiplier = 1.5f;

	public Vector3 DrillDir = new Vector3(1f, 0f, 0f);

	public Vector3 IntegrityCastVector = new Vector3(0f, 0f, -1f);

	public float IntegrityCastDistance = 0.25f;
}
