/// <summary>
/// Single parameterless trigger for a director event.
/// </summary>
public interface IDirectorEvent
{
	void Trigger();
}
