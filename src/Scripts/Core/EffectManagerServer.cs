/*
 * Server-side senders that broadcast effect requests to clients by RPC name, each string matching
 * a handler in EffectManager. Most go to every other connection, damage goes to one player, and
 * headshots and destruction sounds use unreliable delivery. Destruction sounds are also throttled
 * per material, so each material is sent at most once per second.
 */
using System.Collections.Generic;
using UnityEngine;
using uLink;
using NetworkPlayer = uLink.NetworkPlayer;
using RPCMode = uLink.RPCMode;

public class EffectManagerServer : Singleton<EffectManagerServer>
{
	private ExplosionServer _explosionServer;

	/// <summary>
	/// Last send time per material, in Time.time seconds, read and written only by
	/// DestructionServer.
	/// </summary>
	private Dictionary<EMaterialType, float> _lastDestructions = new Dictionary<EMaterialType, float>();

	public static void NakedRagdollServer(Vector3 position, Vector3 forwardDirection, Vector3 force)
	{
		Singleton<EffectManagerServer>.Instance.RPC("NakedRagdoll", RPCMode.Others, position, forwardDirection, force);
	}

	public static void StandardPuffServer(EMaterialType type, Vector3 position, Vector3 normal)
	{
		Singleton<EffectManagerServer>.Instance.RPC("SPR", RPCMode.Others, type, position, normal);
	}

	public static void ExplodeServer(Vector3 position, Vector3 normal)
	{
		Singleton<EffectManagerServer>.Instance.RPC("RPCExplode", RPCMode.Others, position, normal);
	}

	public static void TakeDamageServer(Vector3 fromDirection, float amount, NetworkPlayer player)
	{
		Singleton<EffectManagerServer>.Instance.RPC("TakeDamage", player, fromDirection, amount);
	}

	public static void PuffTreeServer(Vector3 vector3, Quaternion quaternion)
	{
		Singleton<EffectManagerServer>.Instance.RPC("RPCPuffTree", RPCMode.Others, vector3, quaternion);
	}

	public static void CarImpactServer(Vector3 vector3, Quaternion quaternion, float Scale = 1f)
	{
		Singleton<EffectManagerServer>.Instance.RPC("CarImpact", RPCMode.Others, vector3, quaternion, Scale);
	}

	public static void PlaySoundFromGroup(Vector3 vector3, ESoundGroupType soundGroup, float volume = 1f)
	{
		Singleton<EffectManagerServer>.Instance.RPC("PlaySoundFromGroup", RPCMode.Others, vector3, soundGroup, volume);
	}

	public void HeadShotServer(Vector3 vector3, Vector3 velocity)
	{
		UnreliableRPC("HeadshotClient", RPCMode.Others, vector3, velocity);
	}

	public void DestructionServer(Vector3 vector3, EMaterialType material)
	{
		float value = 0f;
		// An unseen material leaves value at 0, so its first destruction passes once a second of
		// game time has elapsed; after a send at 3.2, a request at 3.9 is dropped and one at 4.2
		// goes out.
		_lastDestructions.TryGetValue(material, out value);
		if (Time.time - value >= 1f)
		{
			UnreliableRPC("Destruction", RPCMode.Others, vector3, (byte)material);
			_lastDestructions[material] = Time.time;
		}
	}
}
