/// <summary>
/// Generates an AI relationship from a tracked object.
/// </summary>
public interface IRelationshipBuilder
{
	AIIRelationship GenerateRelationship(ITrackedObject uid);
}
