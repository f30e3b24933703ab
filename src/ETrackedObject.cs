/// <summary>
/// Five tracked-object categories with explicit values, from Uncategorized at zero to Trap at four.
/// </summary>
public enum ETrackedObject
{
	Uncategorized = 0,
	Creature = 1,
	Player = 2,
	Machine = 3,
	Trap = 4,
}
