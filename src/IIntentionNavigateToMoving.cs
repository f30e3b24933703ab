/*
 * Navigate toward a moving tracked target with an offset, tolerance and urgency.
 */
using UnityEngine;

public interface IIntentionNavigateToMoving : IAIIntention
{
	void SetData(ITrackedObject target, Vector3 offset, float distanceTolerance, EAIIntentionUrgency urgency);
}
