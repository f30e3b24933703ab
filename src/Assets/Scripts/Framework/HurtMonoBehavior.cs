/*
 * Sends RPCs from a network view by writing the arguments into a pooled bit stream and sending
 * that same stream to each chosen player. The mode-based overloads pick the recipients: the owner,
 * the server, or the owner plus the players subscribed to the view's network group, plus the
 * server when the mode includes it. Buffered modes hand the stream to the network manager to keep,
 * so the mode-based senders return it to the pool only when nothing else still references it.
 * Per-player sends skip disconnected players and log any exception instead of throwing it.
 */
using System;
using Assets.Scripts.Core;
using uLink;
using UnityEngine;

[StripOverrideInheritence(typeof(UnityEngine.MonoBehaviour))]
[StripLight]
public class HurtMonoBehavior : uLink.MonoBehaviour
{
	public void UnreliableRPC(string rpcName, uLink.RPCMode mode, params object[] args)
	{
		// Buffered modes ask the pool for a stream with the buffered flag set. RPCS below expects
		// a long-term stream for buffered modes and a frame lease for the rest.
		BitStreamPooled stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetStream(mode.IsBuffered(), 1);
		stream.WriteArgs(args);
		RPCS(rpcName, mode, false, stream);
		// The stream goes back to the pool only when nothing, such as a buffered registration,
		// still holds a reference to it.
		if (!stream.HasReference())
		{
			Singleton<HNetworkManager>.Instance.BitStreamPool.Release(stream);
		}
	}

	public void RPC(string rpcName, uLink.RPCMode mode, params object[] args)
	{
		BitStreamPooled stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetStream(mode.IsBuffered(), 2);
		stream.WriteArgs(args);
		RPCS(rpcName, mode, true, stream);
		if (!stream.HasReference())
		{
			Singleton<HNetworkManager>.Instance.BitStreamPool.Release(stream);
		}
	}

	public void RPCS(string rpcName, uLink.RPCMode mode, bool isReliable, BitStreamPooled stream)
	{
		// A view with no assigned ID cannot address RPCs, so nothing is sent or buffered.
		if (networkView.viewID.isUnassigned)
		{
			return;
		}
		if (mode == uLink.RPCMode.Owner)
		{
			RPCS(rpcName, networkView.owner, isReliable, stream);
		}
		else if (mode == uLink.RPCMode.Server)
		{
			// No server RPC is sent for a view that the network manager has marked for
			// destruction.
			if (Singleton<HNetworkManager>.Instance.HasPendingDestroy(networkView))
			{
				return;
			}
			RPCS(rpcName, uLink.NetworkPlayer.server, isReliable, stream);
		}
		else
		{
			// On the server the owner gets its own copy, unless the mode excludes it or the server
			// owns the view. The group loops below skip the owner so it is not sent the RPC twice.
			if (uLink.Network.isServer && !mode.ExcludesOwner() && !networkView.owner.isServer)
			{
				RPCS(rpcName, networkView.owner, isReliable, stream);
			}
			bool isFar;
			NetworkGroupData networkGroupData = Singleton<HNetworkManager>.Instance.GetNetworkGroupData(networkView, out isFar);
			if (networkGroupData != null)
			{
				for (int i = 0; i < networkGroupData.SubscribedPlayers.Count; i++)
				{
					uLink.NetworkPlayer networkPlayer = networkGroupData.SubscribedPlayers[i];
					if (networkPlayer != networkView.owner)
					{
						RPCS(rpcName, networkPlayer, isReliable, stream);
					}
				}
				// Partially subscribed players receive the RPC only when the group lookup flags
				// the view as far.
				if (isFar)
				{
					for (int j = 0; j < networkGroupData.PartiallySubscribedPlayers.Count; j++)
					{
						uLink.NetworkPlayer networkPlayer2 = networkGroupData.PartiallySubscribedPlayers[j];
						if (networkPlayer2 != networkView.owner)
						{
							RPCS(rpcName, networkPlayer2, isReliable, stream);
						}
					}
				}
			}
			if (mode.IncludesServer())
			{
				RPCS(rpcName, uLink.NetworkPlayer.server, isReliable, stream);
			}
			if (mode.IsBuffered())
			{
				// A frame lease cannot be kept for replay, so the RPC is not buffered. It has
				// already gone to the current recipients.
				if (stream.FrameLease)
				{
					Debug.LogError("Frame lease stream used for buffered RPC. Use a long term one. Not buffered");
				}
				else
				{
					Singleton<HNetworkManager>.Instance.RegisterBufferedRPC(networkView, rpcName, isReliable, stream);
				}
			}
			else if (!stream.FrameLease)
			{
				Debug.LogWarning("Long term stream used for non-buffered RPC. Use a frame lease. ");
			}
		}
	}

	public void RPC(string rpcName, uLink.NetworkPlayer player, params object[] args)
	{
		// Sends to a single player always use a frame lease, and this method does not release it.
		BitStreamPooled bitStreamPooled = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();
		bitStreamPooled.WriteArgs(args);
		RPCS(rpcName, player, true, bitStreamPooled);
	}

	public void UnreliableRPC(string rpcName, uLink.NetworkPlayer player, params object[] args)
	{
		BitStreamPooled bitStreamPooled = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();
		bitStreamPooled.WriteArgs(args);
		RPCS(rpcName, player, false, bitStreamPooled);
	}

	public void RPCS(string rpcName, uLink.NetworkPlayer player, bool isReliable, BitStreamPooled stream)
	{
		if (!player.isConnected)
		{
			return;
		}
		try
		{
			if (isReliable)
			{
				networkView.RPC(rpcName, player, stream.ArgsBuffer);
			}
			else
			{
				networkView.RPC(NetworkFlags.Unreliable, rpcName, player, stream.ArgsBuffer);
			}
		}
		catch (Exception ex)
		{
			Debug.LogException(ex, this);
		}
	}

	/// <summary>
	/// Resends a stored buffered RPC to one target, always reliably, using the stream kept in the
	/// config.
	/// </summary>
	public void RPCC(BufferedRPCConfig config, uLink.NetworkPlayer target)
	{
		RPCS(config.RPCName, target, true, config.Stream);
	}

	public void RemoveRPCsByName(string rpcName)
	{
		Singleton<HNetworkManager>.Instance.RemoveRPCsByName(networkView, rpcName);
	}

	public void RemoveAllRPCs()
	{
		Singleton<HNetworkManager>.Instance.RemoveAllRPCs(networkView);
	}
}
