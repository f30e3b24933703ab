/// <summary>
/// An event type plus an untyped payload, convertible implicitly to a one-event group.
/// </summary>
public class EntityEventData
{
	public EEntityEventType EventType;

	public object Data;

	public static implicit operator EntityEventGroup(EntityEventData d)
	{
		return new EntityEventGroup(d);
	}
}
