/// <summary>
/// Exposes one EventPublished event.
/// </summary>
public interface IEventPublisher
{
	event EventPublished OnEventPublished;
}
