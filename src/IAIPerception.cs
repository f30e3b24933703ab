/*
 * Perception contract for an AI: settable callbacks split first-time from repeat enemy and food
 * perception, relationships are looked up by object, id or grid cell, and perception can be forced
 * or reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IAIPerception
{
	Action<ITrackedObject> OnEnemyPerceived { get; set; }
	Action<ITrackedObject> OnFoodPerceived { get; set; }
	Action<ITrackedObject> OnFoodPerceivedFirstTime { get; set; }
	Action<ITrackedObject> OnEnemyPerceivedFirstTime { get; set; }

	/// <summary>
	/// Three overloads resolve the same relationship type from a GameObject, a tracked object or an
	/// int.
	/// </summary>
	AIIRelationship GetRelationship(GameObject target);
	AIIRelationship GetRelationship(ITrackedObject target);
	AIIRelationship GetRelationship(int target);
	/// <summary>
	/// Keyed by float in a SortedList, which cannot hold two entries with an equal key.
	/// </summary>
	SortedList<float, AIIRelationshipSingular> GetNearestRelationships(ERelationshipTag objectClass, float range);
	bool CanPerceiveEvent(Vector3 position, float volume, float rangeCoeficient);
	List<AIIRelationship> GetAllRelationships();
	AIIRelationship ForcePercieve(GameObject gameObject);
	List<int> GetCurrentPerceptionBuffer();
	AIRelationshipPlace GetRelationship(GridPos gridPos);
	AIIRelationship ForcePercieve(ITrackedObject target);
	void Reset();
}
