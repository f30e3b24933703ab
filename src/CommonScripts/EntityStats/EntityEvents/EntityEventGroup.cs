/*
 * Ordered list of entity events; Add appends and returns the same group so calls can be chained.
 */
using System.Collections.Generic;

public class EntityEventGroup
{
	public List<EntityEventData> Events;

	public EntityEventGroup()
	{
		Events = new List<EntityEventData>();
	}

	public EntityEventGroup(EntityEventData item)
	{
		Events = new List<EntityEventData>(1) { item };
	}

	public EntityEventGroup Add(EntityEventData data)
	{
		Events.Add(data);
		return this;
	}
}
