/*
 * Pooled prefab reporting initial pool size, prefab key and its GameObject.
 */
using UnityEngine;

public interface IGenericPooledPrefab
{
	int GetInitialPoolSize();

	string GetPrefabKey();

	GameObject GetGameObject();
}
