/// <summary>
/// Receives activation and expiry of player activity cells and reports when done.
/// </summary>
public interface IActivityConsumer
{
	void OnCellActivated(PlayerActivityCell cell);
	void OnCellExpired(PlayerActivityCell cell);
	void Activate();
	bool IsDone();
}
