/// <summary>
/// Kinds of item state, ranging from static data to item world state.
/// </summary>
public enum EItemStateType
{
	Static,
	Dynamic,
	Conditional,
	Identification,
	Profile,
	ItemWorldState
}
