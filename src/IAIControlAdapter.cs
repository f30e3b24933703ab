/*
 * Steering contract for an AI body: move at an urgency with a bool result, attack, flee, stop,
 * plus a settable state and kill callback.
 */
using UnityEngine;

public interface IAIControlAdapter
{
	EGroundMovementState State { get; set; }
	bool MoveTowards(Vector3 targetPosition, EAIIntentionUrgency urgency);
	void AttackTarget(GameObject target);
	void Flee(GameObject fromObject);
	void Stop();
	TargetKilledEvent TargetKilled { get; set; }
}
