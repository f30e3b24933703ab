/// <summary>
/// Fuel machine with power state, invalidation callback, window title key and interface building.
/// </summary>
public interface IFuelInventoryMachine
{
	VoidEventHandler Invalidated { get; set; }

	bool GetPowered();
	void SetPoweredClient(bool powered);

	void Initialize();

	string WindowTitleKey { get; }

	void BuildInterface(GenericFuelMachineWindow window);
}
