/// <summary>
/// Three recipe groups with explicit values: Handcraft, Workbench and Fabricator.
/// </summary>
public enum EWorkbenchRecipeGroup
{
	Handcraft = 0,
	Workbench = 1,
	Fabricator = 2
}
