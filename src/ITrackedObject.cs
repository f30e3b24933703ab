/*
 * Tracked world object: owner, int UID with reset, cached and grid position, GameObject, stats and
 * tags, with a settable position-changed callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface ITrackedObject
{
	ITrackedObject Owner { get; }
	Action<ITrackedObject> PositionChanged { get; set; }
	int GetUID();
	void ResetUID();
	Vector3 GetCachedPosition();
	GridPos GetGridPosition();
	GameObject GetGameObject();
	EntityStats GetEntityStats();
	List<ETrackedObject> GetTags();
}
