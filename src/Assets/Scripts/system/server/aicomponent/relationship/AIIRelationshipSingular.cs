/// <summary>
/// A relationship to one tracked object, adding its source and whether it was perceived this tick.
/// </summary>
public interface AIIRelationshipSingular : AIIRelationship
{
	ITrackedObject Source { get; }
	bool PerceivedThisTick { get; }
}
