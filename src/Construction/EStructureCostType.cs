/// <summary>
/// Names the three cost kinds that StructureManager stores, sums and checks against build limits.
/// </summary>
public enum EStructureCostType
{
	Structure,
	Machine,
	Plant
}
