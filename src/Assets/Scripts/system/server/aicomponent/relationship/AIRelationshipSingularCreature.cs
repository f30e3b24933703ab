/*
 * Relationship to a tracked creature or player. It counts perceptions, follows the target's
 * position while perceived, and integrates sentiment over time within ±100.
 */
using UnityEngine;

public class AIRelationshipSingularCreature : AIRelationshipSingularSimple
{
	public AIRelationshipSingularCreature(ITrackedObject source, ERelationshipTag tag, float initialSentiment)
		: base(source.GetUID(), tag, initialSentiment)
	{
		_lastKnownPosition = source.GetCachedPosition();
		_perceivedThisTick = true;
		_perceiveCount = 1;
	}

	public override void Tick(float deltaTime, bool isPerceived, float sentimentDelta)
	{
		CommonTick();
		// A perception counts only while CommonTick leaves the relationship valid. The sentiment
		// delta is a rate: 40 per second over 0.5 s adds 20.
		_perceivedThisTick = isPerceived && _currentlyValid;
		if (_perceivedThisTick)
		{
			_perceiveCount++;
			_lastKnownPosition = Source.GetCachedPosition();
		}

		_sentiment = Mathf.Clamp(_sentiment + sentimentDelta * deltaTime, -100, 100);
	}

	public override void HearAbout(float deltaValue)
	{
		_sentiment = Mathf.Clamp(_sentiment + deltaValue, -100, 100);
	}
}
