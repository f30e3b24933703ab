/// <summary>
/// Single handler for entity event data.
/// </summary>
public interface IEventReciever
{
	void HandleEvent(EntityEventData data);
}
