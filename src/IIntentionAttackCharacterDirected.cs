/*
 * Character attack intention configured with a target and a direction vector.
 */
using UnityEngine;

public interface IIntentionAttackCharacterDirected : IAIIntention
{
	void SetData(ITrackedObject target, Vector3 dir);
}
