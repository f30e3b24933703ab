/*
 * Root go-home intention configured with leash distance and leash time.
 */
using UnityEngine;

public interface IIntentionGoHome : IAIIntention, IAIPriorityCalculator, IAIRootIntention
{
	void SetData(float leashDistance, float leashTime);
}
