/*
 * Base hook for adding stat effects to an entity; it adds nothing unless a subclass overrides
 * Build.
 */
using UnityEngine;

public class EntityStatsBuilder : MonoBehaviour
{
	public virtual void Build(EntityStats entity)
	{

	}
}
