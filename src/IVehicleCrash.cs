/// <summary>
/// Vehicle crash watcher with start and stop calls.
/// </summary>
public interface IVehicleCrash
{
	void StartWatching();

	void StopWatching();
}
