/// <summary>
/// Single parameterless ChildRendered callback.
/// </summary>
public interface IOnChildRenderReceiver
{
	void ChildRendered();
}
