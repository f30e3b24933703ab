/*
 * Relationship toward a grid position. Its world position comes from its GridPos, and its
 * sentiment starts at 0 and stays within -100 to 100.
 */
using UnityEngine;

public class AIRelationshipPlace : AIIRelationship
{
	private readonly ERelationshipTag _relationshipType;
	private float _sentiment;
	private int _timesVisited;
	private GridPos gridPosition;

	public AIRelationshipPlace( GridPos gridPos, ERelationshipTag initialTag)
	{
		gridPosition = gridPos;
		_relationshipType = initialTag;
	}

	public ERelationshipTag RelationshipType
	{
		get { return _relationshipType; }
	}
	
	public float CurrentSentiment
	{
		get { return _sentiment; }
	}

	public Vector3 LastKnownPosition
	{
		get { return gridPosition.ToVector3(); }
	}
	
	public void Tick(float deltaTime, bool isPerceived, float sentimentDelta)
	{
		_sentiment += sentimentDelta * deltaTime;

		if (isPerceived)
		{
			// Only perceived ticks count as visits, but sentiment changes on every tick.
			_timesVisited++;
		}
		_sentiment = Mathf.Clamp(_sentiment, -100, 100);
	}

	public void HearAbout(float deltaValue)
	{
		// Unlike Tick, this change is not scaled by time, so HearAbout(5) adds exactly 5 before
		// clamping.
		_sentiment += deltaValue;

		_sentiment = Mathf.Clamp(_sentiment, -100, 100);
	}

	public override string ToString()
	{
		return string.Format("{0}: Position: {1}   Sentiment: {2}   Times Visited: {3}", GetType(), LastKnownPosition, 
			CurrentSentiment, _timesVisited);
	}
}
