/// <summary>
/// Machine with power state, separate client and server setters, and invalidation.
/// </summary>
public interface IMachine
{
	VoidEventHandler Invalidated { get; }

	bool GetPowered();
	void SetPoweredClient(bool powered);
	void SetPoweredServer(bool powered);

	void Initialize();
}
