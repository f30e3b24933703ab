/*
 * Move intention with target, tolerance, urgency and a params bool array.
 */
using UnityEngine;

public interface IIntentionMove : IAIIntention
{
	void SetData(Vector3 targetPosition, float distanceTolerance, EAIIntentionUrgency urgency, params bool[] parameters);
}
