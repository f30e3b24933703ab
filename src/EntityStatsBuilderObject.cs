/*
 * Asset-based counterpart of the component builder: a ScriptableObject whose Build adds nothing
 * unless overridden.
 */
using UnityEngine;

public class EntityStatsBuilderObject : ScriptableObject
{
	public virtual void Build(EntityStats entity)
	{

	}
}
