/*
 * Base for relationships toward one tracked object, identified by UID and looked up in the entity
 * tracker on every Source read. Subclasses implement Tick and HearAbout and can call CommonTick to
 * refresh validity. A missing source marks the relationship invalid for now, while an inactive one
 * sets ForeverInvalid, which AIPerception uses to drop creature relationships.
 */
using UnityEngine;

public abstract class AIRelationshipSingularSimple : AIIRelationship, AIIRelationshipSingular
{
	/// <summary>
	/// Once set, IsValid stays false; nothing here clears it.
	/// </summary>
	public bool ForeverInvalid;
	protected UnityEngine.Vector3 _lastKnownPosition;
	protected int _perceiveCount;
	protected ERelationshipTag _relationshipType;

	protected float _sentiment;
	protected int _uid;
	protected bool _currentlyValid;

	protected bool _perceivedThisTick;

	public abstract void Tick(float deltaTime, bool isPerceived, float sentimentDelta);

	public abstract void HearAbout(float deltaTime);

	public AIRelationshipSingularSimple(int uid, ERelationshipTag tag, float initialSentiment)
	{
		_relationshipType = tag;
		_uid = uid;
		_sentiment = initialSentiment;
        _currentlyValid = true;
	}

	public bool IsValid()
	{
		return _currentlyValid && !ForeverInvalid;
	}

	public bool PerceivedThisTick { get { return _perceivedThisTick; } }

	public int UID
	{
		get
		{
			return _uid;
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

	protected void CommonTick()
	{
		// Source is resolved afresh on each read, so each of the two checks makes its own tracker
		// lookup.
		if (Source == null)
		{
			_currentlyValid = false;
            return;
        }

		if (!Source.GetGameObject().activeInHierarchy)
		{
			ForeverInvalid = true;
			return;
		}

		_currentlyValid = true;
	}


	public ITrackedObject Source
	{
		get
		{
			var uidObject = Singleton<EntityTracker>.Instance.GetObjectByUID(UID);


			if (uidObject != null && !uidObject.Equals(null))
			{
				var go = uidObject.GetGameObject();
				// An inactive object returns null without clearing _currentlyValid; only an object
				// that cannot be found clears it.
				return go.activeInHierarchy ? (uidObject) : null;
			}
			else
			{
				_currentlyValid = false;
				return null;
			}
		}
	}
}
