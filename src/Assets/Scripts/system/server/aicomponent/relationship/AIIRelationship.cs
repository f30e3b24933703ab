/*
 * Relationship contract: type, last known position, sentiment, a per-tick update and a hearsay
 * adjustment.
 */
using UnityEngine;

public interface AIIRelationship
{
	ERelationshipTag RelationshipType { get; }
	Vector3 LastKnownPosition { get; }
	float CurrentSentiment { get; }
	void Tick(float deltaTime, bool isPerceived, float sentimentDelta);
	void HearAbout(float deltaValue);
}
