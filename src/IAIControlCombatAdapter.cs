/// <summary>
/// Combat contract exposing a range and attack checks against tracked objects.
/// </summary>
public interface IAIControlCombatAdapter
{
	float Range { get; }
	void AttackTarget(ITrackedObject target);
	bool CanAttack(ITrackedObject target);
}
