/*
 * Concrete UnityEvent whose listeners receive an EntityStats and an EquippedHandlerBase.
 */
using UnityEngine;
using UnityEngine.Events;

public class EntityStatsEvent : UnityEvent<EntityStats, EquippedHandlerBase>
{
	public EntityStatsEvent(){}
}
