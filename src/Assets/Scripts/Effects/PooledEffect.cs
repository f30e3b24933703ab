/*
 * Supplies GenericPool with a pool key, an initial size and the object itself. The key is the enum
 * name, so all prefabs sharing a Type share one pool.
 */
using System;
using UnityEngine;

public class PooledEffect : MonoBehaviour, IGenericPooledPrefab{
    public enum PooledEffectType {
        Fire,
        Wet,
        Poison,
    }

	public int InitialPoolSize = 10;

    public PooledEffectType Type;

    public int GetInitialPoolSize() {
        return InitialPoolSize;
    }

    public string GetPrefabKey() {
        // For example, Type Fire yields the key "Fire"; a second prefab with the same Type is
        // rejected at registration.
        return Type.ToString();
    }

    public GameObject GetGameObject() {
        return gameObject;
    }
}
