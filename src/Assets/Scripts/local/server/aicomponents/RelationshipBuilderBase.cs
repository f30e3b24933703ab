/*
 * Base for components that build relationships for tracked objects; SentimentBuilder returns 0.
 */
using UnityEngine;

public abstract class RelationshipBuilderBase : MonoBehaviour, IRelationshipBuilder
{
	public abstract AIIRelationship GenerateRelationship(ITrackedObject uid);

	protected float SentimentBuilder()
	{
		return 0.0f;
	}	
}
