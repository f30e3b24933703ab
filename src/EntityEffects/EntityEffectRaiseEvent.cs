/*
 * An entity effect that raises a stored event on its target, either when applied or when removed,
 * depending on the RaiseOnRemove flag. It never does both.
 */
using UnityEngine;
using uLink;

public class EntityEffectRaiseEvent : IEntityEffect
{
	private readonly EntityEventData _eventData;

	/// <summary>
	/// When true, Apply does nothing and Remove raises the event.
	/// </summary>
	private bool _raiseOnRemove;

	public EntityEffectRaiseEvent(EntityEventData eventData)
	{
		_eventData = eventData;
	}

	/// <summary>
	/// Fluent setter; it returns the same instance so calls can be chained after construction.
	/// </summary>
	public EntityEffectRaiseEvent RaiseOnRemove()
	{
		_raiseOnRemove = true;
		return this;
	}

	/// <summary>
	/// Overloads without source data forward with a null source, which this effect ignores.
	/// </summary>
	public void Apply(EntityStats target, EHitboxItem hitbox = EHitboxItem.None, float weight = 1)
	{
		Apply(target, null, hitbox, weight);
	}

	public void Remove(EntityStats target, EHitboxItem hitbox = EHitboxItem.None)
	{
		Remove(target, null, hitbox);
	}

	public void Apply(EntityStats target, EntityEffectSourceData sourceData, EHitboxItem hitbox = EHitboxItem.None, float weight = 1)
	{
		if(!_raiseOnRemove)
			target.HandleEvent(_eventData);
	}

	public void Remove(EntityStats target, EntityEffectSourceData sourceData, EHitboxItem hitbox = EHitboxItem.None)
	{
		if (_raiseOnRemove)
			target.HandleEvent(_eventData);
	}

	public string GetDescriptionString()
	{
		// Concatenates the event type's enum name.
		return "Triggers a " + _eventData.EventType + " event";
	}

	/// <summary>
	/// Empty; this effect keeps no source key.
	/// </summary>
	public void SetSourceKey(object state)
	{
	}
}//EntityEffectRaiseEvent
