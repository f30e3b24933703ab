/*
 * Declares an empty ScriptableObject asset type with no data or behaviour.
 */
using UnityEngine;

public class ConstructionPrefabConfiguration : ScriptableObject
{
}
