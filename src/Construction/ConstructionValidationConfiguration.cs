/*
 * Serializable settings classes that group placement validation options: raycast, ground cast,
 * build volumes, biome restrictions and world raycast restrictions. Each nested configuration is
 * created at declaration, so a new instance never holds null sub-configurations. The lists inside
 * BiomeRestrictionConfiguration and WorldRaycastRestrictionCollection have no initialiser, so they
 * are null unless filled by serialization or code.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ConstructionValidationConfiguration
{
	public RaycastValidationConfiguration RaycastValidation = new RaycastValidationConfiguration();
	public GroundCastValidationConfiguration GroundCastConfiguration = new GroundCastValidationConfiguration();
	public BuildVolumeConfiguration BuildVolumeConfiguration = new BuildVolumeConfiguration();
	public BiomeRestrictionConfiguration BiomeRestrictionConfiguration = new BiomeRestrictionConfiguration();
	public WorldRaycastRestrictionCollection WorldRaycastRestrictions = new WorldRaycastRestrictionCollection();
}

[System.Serializable]
public class BiomeRestrictionConfiguration
{
	public bool Inverse;
	public List<EBiomePreset> Biomes;
}

[System.Serializable]
public class WorldRaycastRestrictionCollection
{
	public List<WorldRaycastRestriction> WorldRaycastRestrictions;
}

[System.Serializable]
public class WorldRaycastRestriction
{
	public LayerMask CollisionMask;
	public LayerMask ValidMask;

	public Vector3 LocalPosition;
	/// <summary>
	/// Unless serialized data overrides them, a restriction is required, casts along (0, 0, 1) and
	/// has length 1.
	/// </summary>
	public bool Required = true;
	public Vector3 Direction = new Vector3(0, 0, 1);
	public float Length = 1;
}
