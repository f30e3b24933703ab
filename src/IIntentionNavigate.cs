/*
 * Navigation intention exposing its target, with path recalculation and the same SetData shape as
 * IIntentionMove.
 */
using UnityEngine;

public interface IIntentionNavigate : IAIIntention
{
	Vector3 Target { get; }

	void RecalculatePath(Vector3 targetPosition);

	void SetData(Vector3 targetPosition, float distanceTolerance, EAIIntentionUrgency urgency, params bool[] parameters);
}
