/*
 * Relationship to any tracked object, keyed by its uid so the object is looked up again through
 * EntityTracker rather than held. Tick records perception, refreshes the last known position while
 * perceived, and adds sentimentDelta times deltaTime. HearAbout adds an amount directly. Both
 * clamp sentiment to ±100.
 */
using UnityEngine;

public class AiRelationshipSingularObject : AIIRelationshipSingular
{
	private readonly int _uid;
	private readonly ERelationshipTag _relationshipType;
	private Vector3 _lastKnownPosition;
	private float _sentiment;
	private bool _perceivedThisTick;

	public AiRelationshipSingularObject(ITrackedObject source, ERelationshipTag tag, float initialSentiment)
	{
		_uid = source.GetUID();
		_relationshipType = tag;
		_sentiment = initialSentiment;
		_lastKnownPosition = source.GetCachedPosition();
		_perceivedThisTick = true;
	}

	public ITrackedObject Source
	{
		get
		{
			var source = Singleton<EntityTracker>.Instance.GetObjectByUID(_uid);
			// Null when the tracker has no such uid, or when the object or its GameObject is
			// destroyed. Equals(null) is what catches a destroyed Unity object behind the
			// interface.
			if (source == null || source.Equals(null) || source.GetGameObject() == null)
			{
				return null;
			}
			return source;
		}
	}

	public bool PerceivedThisTick
	{
		get { return _perceivedThisTick; }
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

	/// <summary>
	/// The last known position updates only while perceived and while the source still resolves;
	/// otherwise the old position stays.
	/// </summary>
	public void Tick(float deltaTime, bool isPerceived, float sentimentDelta)
	{
		_perceivedThisTick = isPerceived;
		if (isPerceived)
		{
			var source = Source;
			if (source != null)
			{
				_lastKnownPosition = source.GetCachedPosition();
			}
		}
		_sentiment = Mathf.Clamp(_sentiment + sentimentDelta * deltaTime, -100, 100);
	}

	public void HearAbout(float deltaValue)
	{
		_sentiment = Mathf.Clamp(_sentiment + deltaValue, -100, 100);
	}
}
