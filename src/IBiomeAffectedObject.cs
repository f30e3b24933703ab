/*
 * Biome-affected object exposing position, GameObject, stats and a death event.
 */
using UnityEngine;

public interface IBiomeAffectedObject
{
	BiomeEvent OnEntityDie { get; }

	Vector3 GetPosition();
	GameObject GetGameObject();
	EntityStats GetEntityStats();
}
