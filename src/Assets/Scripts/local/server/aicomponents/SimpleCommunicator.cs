/*
 * Server-side message handling for an AI. Incoming messages go into a queue that keeps only the
 * five newest. Broadcasting walks the UIDs in the perception component's current perception
 * buffer, picks out friends and resolves their objects through the entity tracker. Two RPCs act
 * only on clients, to show experience feedback.
 */
using System;
using UnityEngine;
using uLink;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class SimpleCommunicator : HurtMonoBehavior, AIICommunicator
{
	public float MoveOdds = 0.5f;
	public float ExpOdds = 0.5f;
	public float DmgOdds = 0.5f;
	public float AttackOdds = 0.75f;

	private IAIPerception _perception;
	private AIEntity _entity;

	private FixedSizedQueue<AIIMessage> _messageQueue;

	private GameObject _loveParticleEffect;

	private void Awake()
	{
		// Capacity 5: a sixth Enqueue drops the oldest message.
		_messageQueue = new FixedSizedQueue<AIIMessage>(5);
		_perception = gameObject.GetComponentByInterface<IAIPerception>();
		_entity = GetComponent<AIEntity>();
	}

	public void OnNetInstantiate()
	{
		_messageQueue.Clear();
	}

	public void BroadcastMessage(AIIMessage message)
	{
		if (uLink.Network.isClient)
			return;
		
		// Reflects only the latest perception pass, not every relationship remembered.
		var spottedObjects = _perception.GetCurrentPerceptionBuffer();

		for (int i = 0; i < spottedObjects.Count; i++)
		{
			var relationship = _perception.GetRelationship(spottedObjects[i]);
			if (relationship != null && relationship.RelationshipType == ERelationshipTag.Friend)
			{
				var actualObject = Singleton<EntityTracker>.Instance.GetObjectByUID(spottedObjects[i]);
				if(actualObject != null && actualObject.GetGameObject() != null)
				{
				}
            }
		}


		if (message.GetMessageType() == EAIIMessageType.Experience)
		{
		}
	}
	
	public void ReceiveMessage(AIIMessage message)
	{
		if (uLink.Network.isClient)
			return;

		_messageQueue.Enqueue(message);
	}

	private Vector3 RandomVec()
	{
		// Each axis is ±1, scaled by the integer Random.Range(1, 5), which returns 1 to 4. For
		// example (-1, 0, 1) × 3 gives (-3, 0, 3).
		Vector3 rotation = new Vector3(Flip(), 0, Flip());
		rotation *= Random.Range(1, 5);

		return rotation;

	}

	public static int Flip()
	{
		float val = UnityEngine.Random.value;

		// Values above 0.5 give -1 and the rest give 1, so each result is about equally likely.
		if (val > .5f)
			return -1;
		else
			return 1;

	}

	[uLink.RPC]
	public void ShowClientPositiveExp(uLink.NetworkMessageInfo info)
	{
		if (!uLink.Network.isClient) return;

		// The Hearts prefab is loaded once and cached; each effect spawns half a unit above the
		// entity's cached position.
		if (!_loveParticleEffect)
		{
			_loveParticleEffect = Resources.Load<GameObject>("Hearts");
		}

		Instantiate(_loveParticleEffect, _entity.TrackedObject.GetCachedPosition() + new Vector3(0, 0.5f, 0),
			Quaternion.identity);
	}

	[uLink.RPC]
	public void ShowClientNegativeExp(uLink.NetworkMessageInfo info)
	{
		if (!uLink.Network.isClient) return;

		Debug.Log("Got negative exp from the server");
	}
}
