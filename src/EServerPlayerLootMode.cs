/// <summary>
/// Player loot modes on a server, with explicit values 0 through 4.
/// </summary>
public enum EServerPlayerLootMode
{
	None = 0,
	BackpackOnly = 1,
	BackpackOnlyWithInfamy = 2,
	Everything = 3,
	DestroyAll = 4
}
