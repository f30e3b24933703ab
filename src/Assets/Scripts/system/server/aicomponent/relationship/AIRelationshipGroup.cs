/*
 * Relationship toward a group identified by a string. Its sentiment stays between -100 and 100,
 * and it has no single source object.
 */
using System;
using UnityEngine;

public class AIRelationshipGroup : AIIRelationship, AIIRelationshipPlural
{
	protected string _groupID;
	protected Vector3 _lastKnownPosition;
	protected int _perceiveCount;
	protected ERelationshipTag _relationshipType;
	protected float _sentiment;

	public AIRelationshipGroup(string groupID, ERelationshipTag tag, float initialSentiment)
	{
		_sentiment = initialSentiment;
		_relationshipType = tag;
		_groupID = groupID;
	}

	public ITrackedObject Source
	{
		get
		{
			return null;
		}
	}

	public ERelationshipTag RelationshipType
	{
		get { return _relationshipType; }
	}


	public Vector3 LastKnownPosition
	{
		get { return _lastKnownPosition; }
	}

	public float CurrentSentiment
	{
		get { return _sentiment; }
	}

	public void Tick(float deltaTime, bool isPerceived, float sentimentDelta)
	{
		// Tick scales the change by deltaTime, while HearAbout applies its value directly.
		// Sentiment 95 with a delta of 10 over 1 s would reach 105 and is clamped to 100.
		_sentiment += sentimentDelta*deltaTime;

		_sentiment = Mathf.Clamp(_sentiment, -100, 100);
	}

	public void HearAbout(float deltaValue)
	{
		_sentiment += deltaValue;

		_sentiment = Mathf.Clamp(_sentiment, -100, 100);
	}

	public override string ToString()
	{
		// Placeholder {4} prints the tag after the group ID even though it is the last argument.
		return string.Format("{0}:   GroupID: {1}   Relationship Type: {4}   Sentiment: {2}   Last Pos: {3}", GetType(), 
			_groupID, _sentiment, LastKnownPosition, _relationshipType);
	}
}
