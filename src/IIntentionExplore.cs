/*
 * Root exploration intention that can be sent to an explicit position.
 */
using UnityEngine;

public interface IIntentionExplore : IAIIntention, IAIPriorityCalculator, IAIRootIntention
{
	void ExplicitExplore(Vector3 position);
}
