/*
 * Represents a logged-out player's body in the world, holding that player's inventory and stats
 * while they are offline. CreateSleeper spawns the crate and SetLinkedPlayer unpacks the player's
 * saved state bytes into it. When the player returns, OnPlayerSpawn packs the crate's inventory,
 * equipped slot and stats back into PlayerStateByes and removes the crate. If the crate dies,
 * CrateDestroyed drops loot according to the server's loot mode, writes the remaining state back
 * and removes the crate. The state layout is a bool flag, a Vector3 present only when the flag is
 * false, a Quaternion, the inventory items, the equipped slot and the stats.
 * PlayerIdentity.Sleeper links player and crate and is cleared on every removal path shown.
 */
using System.Runtime.CompilerServices;
using uLink;
using UnityEngine;

public class SleeperCrate : HurtMonoBehavior, IComponentSerializable
{
	[SerializeField]
	private EntityStats _offlinePlayerStats;
	[SerializeField]
	private Inventory _offlinePlayerInventory;
	private PlayerIdentity _linkedPlayer;
	private int _equippedSlot;
	private EntityStats _sleeperStats;
	private SignServer _sign;

	public SleeperCrate()
	{
	}

	private void Awake()
	{
		this._sleeperStats = base.GetComponent<EntityStats>();
		this._sign = base.GetComponent<SignServer>();
		if (this._sleeperStats != null)
		{
			// The crate subscribes to its own stats events; only a Die event triggers
			// CrateDestroyed.
			this._sleeperStats.OnEventPublished += new EventPublished(this.SleeperStatsOnOnEventPublished);
		}
	}

	private void CrateDestroyed(EntityEffectSourceData sourceData)
	{
		// The stored header is read here but its values are discarded; nothing after the rotation
		// is read from this stream.
		uLink.BitStream bitStream = new uLink.BitStream(this._linkedPlayer.PlayerStateByes, false);
		EServerPlayerLootMode playerLootMode = Singleton<GameManager>.Instance.ServerConfig.PlayerLootMode;
		bool flag = bitStream.ReadBoolean();
		if (!flag)
		{
			bitStream.ReadVector3();
		}
		bitStream.ReadQuaternion();
		Inventory inventory = this._offlinePlayerInventory;
		switch (playerLootMode)
		{
			case EServerPlayerLootMode.Everything:
			{
				inventory.DropAll();
				break;
			}
			case EServerPlayerLootMode.BackpackOnly:
			{
				inventory.DropSlots(16, -1);
				break;
			}
			case EServerPlayerLootMode.DestroyAll:
			{
				inventory.DestroyAll();
				break;
			}
			case EServerPlayerLootMode.BackpackOnlyWithInfamy:
			{
				float value = this._offlinePlayerStats.GetFluidEffect(EEntityFluidEffectType.Infamy).GetValue();
				// Drops scale with the offline player's infamy: above 5 passes 2, above 0 up to 5
				// passes 1, and 0 or less falls back to plain DropSlots.
				if (value > 5f)
				{
					inventory.DropSlotsWithRandomDrops(16, -1, 2);
				}
				else if (value > 0f)
				{
					inventory.DropSlotsWithRandomDrops(16, -1, 1);
				}
				else
				{
					inventory.DropSlots(16, -1);
				}
				if (sourceData.EntitySource != null)
				{
					EntityStats componentInParent = sourceData.EntitySource.GetComponentInParent<EntityStats>();
					PlayerStatManager playerStatManager = sourceData.EntitySource.GetComponentInParent<PlayerStatManager>();
					if (componentInParent && playerStatManager)
					{
						IEntityFluidEffect entityFluidEffect = componentInParent.GetFluidEffect(EEntityFluidEffectType.PvPInfamy);
						if (entityFluidEffect != null)
						{
							// Only when the victim's infamy is 5 or less does the killer gain PvP
							// infamy, equal to 1 - value/5: a victim at 0 gives +1, at 2.5 gives
							// +0.5, and at 5 gives 0.
							if (value <= 5f)
							{
								float single = value / 5f;
								entityFluidEffect.AddValue(1f - single, null, false, false);
							}
						}
					}
				}
				break;
			}
		}
		uLink.BitStream bitStream1 = new uLink.BitStream(false);
		// The flag is written as true so no position follows it, and the rotation is reset to
		// identity. The surviving inventory, slot and stats are written after it.
		bitStream1.WriteBoolean(true);
		bitStream1.WriteQuaternion(Quaternion.identity);
		inventory.WriteItemsToStream(bitStream1);
		bitStream1.WriteInt32(this._equippedSlot);
		this._offlinePlayerStats.WriteOwnerUpdate(bitStream1, true);
		this._linkedPlayer.PlayerStateByes = bitStream1._data;
		this._linkedPlayer.Sleeper = null;
		Singleton<HNetworkManager>.Instance.NetDestroy(base.networkView);
		EffectManagerServer.NakedRagdollServer(base.transform.position, base.transform.forward, Vector3.up * 25f);
	}

	public static void CreateSleeper(PlayerIdentity identity, Vector3 position, Quaternion rotation)
	{
		// Only one sleeper may exist per identity, so a second request is logged and ignored.
		if (identity.Sleeper != null)
		{
			Debug.LogError(string.Format("trying to create a sleeper for {0} when one already exists!", identity.SteamId));
			return;
		}
		// The prefab depends on SleepersEnabled, but the chosen prefab must still carry a
		// SleeperCrate; otherwise it is destroyed again below.
		string str = (Singleton<GameManager>.Instance.ServerConfig.SleepersEnabled ? "SleeperLootCrate" : "DisabledSleeper");
		GameObject gameObject = Singleton<HNetworkManager>.Instance.NetInstantiate(str, position, rotation, GameManager.GetSceneTime());
		SleeperCrate component = gameObject.GetComponent<SleeperCrate>();
		if (component == null)
		{
			Singleton<HNetworkManager>.Instance.NetDestroy(gameObject.uLinkNetworkView());
			Debug.LogError("SleeperCrate component not found on sleeper prefab");
			return;
		}
		component.SetLinkedPlayer(identity);
	}

	public void DeSerialize(uLink.BitStream stream, string legacyClass = "")
	{
		// Fields are read in the order Serialize writes them: Steam ID as a ulong, equipped slot,
		// then stats. The identity is re-linked to this crate as it is read.
		this._linkedPlayer = Singleton<GameManager>.Instance.GetIdentity(stream.ReadUInt64());
		this._linkedPlayer.Sleeper = this;
		this._equippedSlot = stream.ReadInt32();
		this._offlinePlayerStats.ReadSaveDataServer(stream);
	}

	public static SleeperCrate GetSleeper(PlayerIdentity identity)
	{
		return identity.Sleeper;
	}

	public static bool IsSleeping(PlayerIdentity identity)
	{
		return identity.Sleeper != null;
	}

	public void OnNetDestroy()
	{
		if (this._linkedPlayer != null)
		{
			this._linkedPlayer.Sleeper = null;
		}
	}

	private void OnNetInstantiate()
	{
		// Clears the link and slot so a freshly instantiated crate starts empty until
		// SetLinkedPlayer runs.
		this._linkedPlayer = null;
		this._equippedSlot = 0;
	}

	public static void OnPlayerSpawn(PlayerIdentity identity)
	{
		if (!SleeperCrate.IsSleeping(identity))
		{
			return;
		}
		// With sleepers disabled, the crate is removed without writing its state back, so
		// PlayerStateByes keeps whatever it already held.
		if (!Singleton<GameManager>.Instance.ServerConfig.SleepersEnabled)
		{
			SleeperCrate sleeper = identity.Sleeper;
			identity.Sleeper = null;
			Singleton<HNetworkManager>.Instance.NetDestroy(sleeper.networkView);
			return;
		}
		SleeperCrate sleeperCrate = identity.Sleeper;
		Inventory inventory = sleeperCrate._offlinePlayerInventory;
		EntityStats entityStats = sleeperCrate._offlinePlayerStats;
		uLink.BitStream bitStream = new uLink.BitStream(false);
		// A false flag means the crate's position follows, so the restored state carries the place
		// where the player lay.
		bitStream.WriteBoolean(false);
		bitStream.WriteVector3(sleeperCrate.transform.position);
		bitStream.WriteQuaternion(sleeperCrate.transform.rotation);
		inventory.WriteItemsToStream(bitStream);
		bitStream.WriteInt32(sleeperCrate._equippedSlot);
		entityStats.WriteOwnerUpdate(bitStream, true);
		identity.PlayerStateByes = bitStream._data;
		identity.Sleeper = null;
		Singleton<HNetworkManager>.Instance.NetDestroy(sleeperCrate.networkView);
	}

	public void Serialize(uLink.BitStream stream)
	{
		stream.WriteUInt64(this._linkedPlayer.SteamId.m_SteamID);
		stream.WriteInt32(this._equippedSlot);
		this._offlinePlayerStats.WriteOwnerUpdate(stream, true);
	}

	private void SetLinkedPlayer(PlayerIdentity identity)
	{
		this._linkedPlayer = identity;
		uLink.BitStream bitStream = new uLink.BitStream(this._linkedPlayer.PlayerStateByes, false);
		bool flag = bitStream.ReadBoolean();
		// When the flag is false a position was stored; it has to be read and skipped to keep the
		// stream aligned before the rotation and inventory.
		if (!flag)
		{
			bitStream.ReadVector3();
		}
		bitStream.ReadQuaternion();
		this._offlinePlayerInventory.ReadItemsFromStream(bitStream);
		this._equippedSlot = bitStream.ReadInt32();
		this._offlinePlayerStats.ReadSaveDataServer(bitStream);
		identity.Sleeper = this;
		// The sign is labelled with the player's name only if the prefab has a SignServer and
		// SleeperNames is enabled.
		if (this._sign != null && Singleton<GameManager>.Instance.ServerConfig.SleeperNames)
		{
			this._sign.Label = identity.Name;
			this._sign.Invalidate();
		}
	}

	private void SleeperStatsOnOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
	{
		if (eventData.EventType == EEntityEventType.Die)
		{
			this.CrateDestroyed(sourceData);
		}
	}
}
