/*
 * Serializable explosion settings, grouped by inspector headers for structures, entities, rigid
 * bodies and no-build zones.
 */
using UnityEngine;

[System.Serializable]
public struct ExplosionConfiguration
{
	public float ExplosionRadius;

	/// <summary>
	/// An AnimationCurve, so the falloff shape is set by curve keys.
	/// </summary>
	public AnimationCurve DamageFalloff;

	public Vector3 ExplosionOffset;

	public float ImpactDampenAmount;

	[Header("Structures")]
	public float StructureDamage;

	public float StructureArmorPiercing;

	[Header("Entities")]
	public float EntityDamage;

	[Header("RigidBodies")]
	public float ExplosionRigidBodyForce;

	[Header("NoBuild")]
	public bool LeaveNoBuildZone;

	public float NoBuildTimer;
}
