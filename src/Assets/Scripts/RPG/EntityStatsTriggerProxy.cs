/*
 * Keeps an EntityStats reference, searching ancestors in Awake if none is set.
 */
using UnityEngine;

public class EntityStatsTriggerProxy : MonoBehaviour
{
	public EntityStats Stats;

	public void Awake()
	{
		Stats = Stats ?? transform.GetComponentInAncestors<EntityStats>();

	}

}
