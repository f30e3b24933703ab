/*
 * Turns an animal's death into server-side consequences: when its stats publish a Die event on the
 * server, it marks the animal dead, sends the death to other peers with a capped impact vector,
 * plays the death locally, rolls and spawns loot, and makes nearby perceivers notice the killer.
 * Start must run before any event arrives, because it is where the handler is subscribed to the
 * EntityStats on the same object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimalStatManager : HurtMonoBehavior
{
	public bool Dead;
	EntityStats _stats;

	public ELootConfig LootConfig;

	public void Start()
	{
		_stats = GetComponent<EntityStats>();
		_stats.OnEventPublished += StatsOnEventPublished;
	}

	public void OnNetInstantiate()
	{
		// Resets a reused network instance: any pending delayed destroy is cancelled and the death
		// flag is cleared, so the next Die event is handled again.
		CancelInvoke();
		Dead = false;
	}

	void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
	{
		if (!Dead && uLink.Network.isServer && eventData.EventType == EEntityEventType.Die)
		{
			Dead = true;
			// Only the upper end is capped, so x = 35 becomes 20 but x = -30 stays -30; the
			// vertical part is always 3.
			Vector3 impactVector = new Vector3(Mathf.Min(sourceData.Velocity.x, 20f), 3, Mathf.Min(sourceData.Velocity.z, 20f));
			RPC("RPCDie", uLink.RPCMode.Others, impactVector);
			DropLoot();

			new NetworkEventDie
			{
				ImpactVector = impactVector
			}
			.Execute(gameObject, EEventExecutionSource.StandardTickClient, ENetworkEventExecutionTiming.OnTick);

			// Each tracked object within 60 of the animal that carries AIPerception is forced to
			// perceive the killer.
			if (sourceData.EntitySource != null)
			{
				List<KeyValuePair<float, ITrackedObject>> nearestNeighbours = Singleton<EntityTracker>.Instance.GetNearestNeighbours(transform.position, 60f);
				for (int i = 0; i < nearestNeighbours.Count; i++)
				{
					AIPerception componentInChildren = nearestNeighbours[i].Value.GetGameObject().GetComponent<AIPerception>();
					if (componentInChildren != null)
						componentInChildren.ForcePercieve(sourceData.EntitySource);
				}
			}
		}
	}

	void DropLoot()
	{
		List<ItemInstance> list = LootCalculator.Instance.RollConfig(LootConfig).ToList();

		float offset = 0;
		for (int i = 0; i < list.Count; i++)
		{
			GlobalItemManager.SpawnWorldItemNice(list[i], transform.position);
			offset += 0.4f;
		}
	}

	void OnDead()
	{
		if (uLink.Network.isServer)
			Invoke("SlowDestroy", 1f);
	}

	public void SlowDestroy()
	{
		if (uLink.Network.isServer)
			Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
	}
}
