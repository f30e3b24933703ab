/// <summary>
/// Creature animation inputs: resting toggle, string trigger and timed attack.
/// </summary>
public interface ICreatureAnimationInputs
{
	void SetResting(bool p);
	void ClearResting();
	void SetTrigger(string p);

	void AttackAtTime(float p);
}
