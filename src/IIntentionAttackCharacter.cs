/*
 * Character attack intention configured with one tracked target.
 */
using UnityEngine;

public interface IIntentionAttackCharacter : IAIIntention
{
	void SetData(ITrackedObject target);
}
