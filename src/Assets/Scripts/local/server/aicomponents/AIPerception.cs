/*
 * Keeps an AI's memory of tracked objects as relationships keyed by UID, plus group relationships
 * keyed by string, and updates that memory on each slow tick. SlowUpdate walks every tracked
 * PlayerStatManager and asks the child sensors whether the player's position is perceivable. Each
 * hit goes through Perceive, which creates a relationship through the relationship builder on
 * first sight or ticks the existing one, fires the enemy or food callbacks, and records the UID in
 * the per-pass perception buffer. RefreshRelationships then ages the unperceived creature
 * relationships and drops the permanently invalid ones. Awake must run before any query because it
 * builds the maps, the buffer and the sensor list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uLink;

public class AIPerception : SlowUpdater, IAIPerception
{

	public bool IsDebug;
	public float ThinkSpeed = 1.0f;
	/// <summary>
	/// Holds the UIDs perceived during the current SlowUpdate pass. It stops a second per-pass
	/// callback for the same UID and tells RefreshRelationships which entries were already ticked.
	/// </summary>
	private List<int> _culledPerceptionBuffer;
	private Dictionary<string, AIIRelationship> _groupRelationships;
	private float _maxRange;
	private IRelationshipBuilder _relationshipBuilder;
	private ISensor[] _sensors;
	private Dictionary<int, AIIRelationship> _singularRelationships;
	private Transform _transform;
	/// <summary>
	/// Created lazily by RefreshRelationships, which is why Reset checks it for null.
	/// </summary>
	private List<int> _removalBuffer;

	public List<int> GetCurrentPerceptionBuffer()
	{
		return _culledPerceptionBuffer;
	}

	public AIRelationshipPlace GetRelationship(GridPos gridPos)
	{
		return null;
	}

	public AIIRelationship ForcePercieve(ITrackedObject target)
	{
		return Perceive(target);
	}

	public void Reset()
	{
		_groupRelationships.Clear();
		_singularRelationships.Clear();
		_culledPerceptionBuffer.Clear();
		if (_removalBuffer != null) _removalBuffer.Clear();
	}

	public Action<ITrackedObject> OnEnemyPerceived { get; set; }
	public Action<ITrackedObject> OnFoodPerceived { get; set; }

	public Action<ITrackedObject> OnFoodPerceivedFirstTime { get; set; }

	public Action<ITrackedObject> OnEnemyPerceivedFirstTime { get; set; }
	
	/// <summary>
	/// Keys are squared distances from this transform to each last known position, not true
	/// distances, so the order is nearest first.
	/// </summary>
	public SortedList<float, AIIRelationshipSingular> GetNearestRelationships(ERelationshipTag objectClass, float range)
	{
		SortedList<float, AIIRelationshipSingular> returnBuffer = new SortedList<float, AIIRelationshipSingular>();

		foreach (KeyValuePair<int, AIIRelationship> pair in _singularRelationships)
		{
			if (pair.Value.RelationshipType == objectClass)
			{
				var details = (AIIRelationshipSingular) pair.Value;
				var source = details.Source;
				// The Equals(null) test also catches a destroyed Unity object that is not a C#
				// null.
				if(source == null || source.Equals(null))
					continue;
				float dist = (pair.Value.LastKnownPosition - _transform.position).sqrMagnitude;

				// SortedList rejects duplicate keys, so an equal distance is nudged up by 0.01
				// until it is unique: two entries at squared distance 25 become keys 25 and 25.01.
				while (returnBuffer.ContainsKey(dist))
				{
					dist += .01f;
				}
				
				returnBuffer.Add(dist, details);
			}
		}

		return returnBuffer;
	}

	public bool CanPerceiveEvent(Vector3 position, float volume, float rangeCoeficient)
	{
		for (int i = 0; i < _sensors.Length; i++)
		{
			if (_sensors[i].CanPerceive(position, volume)) return true;
		}
		return false;
	}

	public List<AIIRelationship> GetAllRelationships()
	{
		// Singular relationships come first, then group ones, and a new list is built on every
		// call.
		List<AIIRelationship> returnBuffer = new List<AIIRelationship>(_singularRelationships.Values);
		returnBuffer.AddRange(_groupRelationships.Values);
		return returnBuffer;
	}

	public AIIRelationship GetRelationship(ITrackedObject target)
	{
		if (_singularRelationships.ContainsKey(target.GetUID()))
			return _singularRelationships[target.GetUID()];
		return null;
	}

	public AIIRelationship GetRelationship(int target)
	{
		if (_singularRelationships.ContainsKey(target))
			return _singularRelationships[target];
		return null;
	}

	public AIIRelationship GetRelationship(GameObject target)
	{
		var identity = target.GetComponentByInterface<ITrackedObject>();

		if (identity == null)
			return null;

		return GetRelationship(identity);

	}

	public AIIRelationship ForcePercieve(GameObject go)
	{
		var identity = go.GetComponentByInterface<ITrackedObject>();
		if (identity == null)
		{
			Debug.LogWarning("Attempted a ForcePerception on {0} but it doesn't have any tracking on it.");
			return null;
		}

		return ForcePercieve(identity);
	}
	
	public T GetRelationship<T>(ITrackedObject target) where T : class, AIIRelationship
	{
		return GetRelationship(target) as T;
	}

	public void Awake()
	{
		_transform = GetComponent<Transform>();
		_singularRelationships = new Dictionary<int, AIIRelationship>();
		_groupRelationships = new Dictionary<string, AIIRelationship>();
		_relationshipBuilder = gameObject.GetComponentByInterface<IRelationshipBuilder>();
		_sensors = gameObject.GetComponentsByInterfaceInChildren<ISensor>();
		_culledPerceptionBuffer = new List<int>();
		// _maxRange ends as the largest Range among the sensors, or 0 when no sensor is found.
		for (int i = 0; i < _sensors.Length; i++)
		{
			if (_sensors[i].Range > _maxRange)
			{
				_maxRange = _sensors[i].Range;
			}
		}
		
	}

	public override void OnNetInstantiate()
	{
		base.OnNetInstantiate();
		// Clears all memory when the object is network-instantiated, so it starts without earlier
		// relationships.
		_singularRelationships.Clear();
		_groupRelationships.Clear();
		_culledPerceptionBuffer.Clear();
	}

	public override float SlowUpdate(float tickSizes)
	{
		// Cleared first so the buffer holds only this pass's UIDs; other components read it
		// through GetCurrentPerceptionBuffer afterwards.
		_culledPerceptionBuffer.Clear();


		var playerEnumerator = RefTrackedBehavior<PlayerStatManager>.GetEnumerator();

		int objectCount = 0;
		while (playerEnumerator.MoveNext())
		{
			var current = playerEnumerator.Current;
			if (IsDebug)
			{
				Debug.DrawLine(_transform.position, current.Key.position, new Color(0.5f, 0.5f, 0.5f, 0.5f));
			}
			// Entries without a stat manager are skipped and not counted.
			if (current.Value == null)
				continue;
			AttemptPerception(current.Value);
			objectCount++;
		}

		// Runs after every perception attempt so it can tell perceived UIDs from unperceived ones.
		RefreshRelationships();

		// Grows with the number of players checked: 0 players gives 1, 25 gives 3.5, and 100 or
		// more is capped at 11.
		return Math.Min(objectCount / 10.0f, 10.0f) + 1.0f;
	}

	private void AttemptPerception(PlayerStatManager trackedObject)
	{

		var motor = trackedObject.Motor;
		float lightLevel = 1.0f;
		
		if(motor != null)
		{
			// A crouching player is checked at volume 0.2; for HearingSensor that shrinks the
			// hearing radius by about 0.45, the square root of 0.2.
			lightLevel = motor.State.IsCrouching ? 0.2f : 1.0f;
		}

		if (CanPerceiveEvent(trackedObject.Transform.position, 1.0f * lightLevel, lightLevel))
		{
			Perceive(trackedObject.TrackedObject);
		}
	}

	private AIIRelationship Perceive(ITrackedObject trackedObject)
	{
		if (trackedObject == null || trackedObject.Equals(null))
		{
			Debug.LogError(string.Format("Attempting to perceive null trackedObject"));
			return null;
		}

		// Objects that are not IPerceivableObject are ignored without being added to the buffer.
		if (!(trackedObject is IPerceivableObject)) return null;

		var uid = trackedObject.GetUID();
		AIIRelationship relationship;
		if (!_singularRelationships.ContainsKey(uid))
		{
			//we haven't seen this object before.
			
			relationship = _relationshipBuilder.GenerateRelationship(trackedObject);
			// The builder may return null; then nothing is stored and no callback fires, but the
			// UID still enters the buffer.
			if (relationship != null)
			{
				_singularRelationships.Add(uid, relationship);
				if (relationship.RelationshipType == ERelationshipTag.Enemy && OnEnemyPerceivedFirstTime != null)
				{
					OnEnemyPerceivedFirstTime(trackedObject);
				}else if (relationship.RelationshipType == ERelationshipTag.Food && OnFoodPerceivedFirstTime != null)
				{
					OnFoodPerceivedFirstTime(trackedObject);
				}
			}
		}
		else
		{
			relationship = _singularRelationships[uid];

			// Both branches yield -|sentiment|/1000, so sentiment 50 and sentiment -50 both give
			// -0.05. A magnitude under 10 gives 0 instead.
			float multiplier = relationship.CurrentSentiment < 0 ? relationship.CurrentSentiment / 1000.0f : -(relationship.CurrentSentiment / 1000.0f);
			if (Mathf.Abs(relationship.CurrentSentiment) < 10.0f)
			{
				multiplier = 0.0f;
			}

			// Perceived ticks use ThinkSpeed as the time step rather than the frame delta.
			relationship.Tick(ThinkSpeed, true, multiplier);
		}

		if (relationship != null)
		{
			// The buffer check stops a second callback when the same UID is perceived twice
			// between clears, for example by a ForcePercieve call after SlowUpdate.
			if (relationship.RelationshipType == ERelationshipTag.Enemy && OnEnemyPerceived != null && !_culledPerceptionBuffer.Contains(trackedObject.GetUID()))
			{
				OnEnemyPerceived(trackedObject);
			}

			if (relationship.RelationshipType == ERelationshipTag.Food && OnFoodPerceived != null && !_culledPerceptionBuffer.Contains(trackedObject.GetUID()))
			{
				OnFoodPerceived(trackedObject);
			}
			
			
		}

		_culledPerceptionBuffer.Add(trackedObject.GetUID());

		return relationship;
	}

	private void RefreshRelationships()
	{
		//go through and tick all the singular relationships
		if (_removalBuffer == null)
			_removalBuffer = new List<int>();
		else
			_removalBuffer.Clear();

		// Only AIRelationshipSingularCreature entries are ticked or removed here; other singular
		// kinds are left as they are.
		foreach (KeyValuePair<int, AIIRelationship> keyValuePair in _singularRelationships)
		{
			var relationship = keyValuePair.Value as AIRelationshipSingularCreature;
			if (relationship != null)
			{
				if (relationship.ForeverInvalid)
				{
					// Removal waits until after the loop because removing from a Dictionary while
					// enumerating it throws.
					_removalBuffer.Add(relationship.UID);
				}

				// Unperceived relationships age by the frame delta with no sentiment change;
				// perceived ones were already ticked in Perceive.
				if(!_culledPerceptionBuffer.Contains(relationship.UID))
					keyValuePair.Value.Tick(Time.deltaTime, false, 0.0f);
			}
		}

		for (int i = 0; i < _removalBuffer.Count; i++)
		{
			_singularRelationships.Remove(_removalBuffer[i]);
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (!IsDebug)
			return;

		List<AIIRelationship> relationships = GetAllRelationships();

		foreach (AIIRelationship relationship in relationships)
		{
			if (relationship is AIRelationshipSingularCreature)
			{
				// Lerp clamps its t, so a sentiment of -1 or lower draws red and 1 or higher draws
				// green.
				Debug.DrawLine(_transform.position, relationship.LastKnownPosition,
					Color.Lerp(Color.red, Color.green, (relationship.CurrentSentiment + 1) / 2));
			}
			if (relationship is AiRelationshipSingularObject)
			{
				if (relationship.RelationshipType == ERelationshipTag.Neutral)
				{
					Debug.DrawLine(_transform.position, relationship.LastKnownPosition,
						new Color(0.2f, 0.2f, 0.2f, 0.2f));
				}
				else
				{
					Debug.DrawLine(_transform.position, relationship.LastKnownPosition, Color.blue);
				}
			}
			if (relationship is AIRelationshipPlace)
			{
				Debug.DrawLine(_transform.position, relationship.LastKnownPosition * 50, 
					new Color(0.2f, 0.2f, 0.2f, 1));
			}
		}
	}
}
