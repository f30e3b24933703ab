/*
 * Static server helpers. FillServerstatusStream packs server metrics and one record per player
 * session into a BitStream. ReadServerstatusStream reads the same fields back in the same order
 * into a ServerStatusFrame, logs a text report and copies it to the clipboard. Any field added,
 * removed or reordered on one side must change on the other, or every later read goes wrong. The
 * remaining helpers give the config folder path, run console commands from a file, restore a
 * player entity from a save stream, and get a player's entity from its network localData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;

using uLink;

using Steamworks;

using BitStream = uLink.BitStream;
using Network = uLink.Network;
using NetworkPlayer = uLink.NetworkPlayer;
using NetworkView = uLink.NetworkView;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class GameManagerUtilities
{
	/// <summary>
	/// Layout: five floats, two Int16 counts, one record per session (UInt64 Steam id, name, admin
	/// flag, Int32 ping, IP string), two traffic doubles, then a heap size and four counts.
	/// </summary>
	public static BitStream FillServerstatusStream()
	{
		BitStream bitStream = new BitStream(false);
		bitStream.WriteSingle(Singleton<DumpFPS>.Instance.GetFPS());
		bitStream.WriteSingle(Singleton<DumpFPS>.Instance.LastMin);
		bitStream.WriteSingle(Singleton<DumpFPS>.Instance.LastMax);
		bitStream.WriteSingle((float)Singleton<LoadBalancer>.Instance.CycleRate);
		bitStream.WriteSingle((float)Singleton<LoadBalancerGuaranteed>.Instance.CycleRate);
		Dictionary<NetworkPlayer, PlayerSession> sessions = Singleton<GameManager>.Instance.GetSessions();
		// The reader loops this many times to read player records, so it must equal the number of
		// records the foreach below writes.
		bitStream.WriteInt16((short)sessions.Count);
		bitStream.WriteInt16((short)Network.maxConnections);
		double trafficIn = 0.0;
		double trafficOut = 0.0;
		foreach (KeyValuePair<NetworkPlayer, PlayerSession> current in sessions)
		{
			bitStream.WriteUInt64(current.Value.SteamId.m_SteamID);
			bitStream.WriteString(current.Value.Name);
			bitStream.WriteBoolean(current.Value.IsAdmin);
			bitStream.WriteInt32(current.Key.averagePing);
			bitStream.WriteString(current.Key.externalIP);
			// Traffic is summed over all sessions; for example, clients receiving 1000 and 500
			// bytes per second give trafficIn = 1500.
			trafficIn += current.Key.statistics.bytesReceivedPerSecond;
			trafficOut += current.Key.statistics.bytesSentPerSecond;
		}
		bitStream.WriteDouble(trafficIn);
		bitStream.WriteDouble(trafficOut);
		bitStream.WriteInt32(Singleton<HNetworkManager>.Instance.BitStreamPool.GetCountInUse());
		bitStream.WriteUInt32(Profiler.usedHeapSize);
		// FindObjectsOfType scans the loaded objects of each type, so these three counts cost a
		// full search each time this runs.
		bitStream.WriteInt32(Object.FindObjectsOfType<NetworkView>().Length);
		bitStream.WriteInt32(Object.FindObjectsOfType<AIEntity>().Length);
		bitStream.WriteInt32(Object.FindObjectsOfType<Collider>().Length);
		return bitStream;
	}

	/// <summary>
	/// Besides returning the frame, this logs the report and overwrites the clipboard, so a call
	/// has side effects outside the stream.
	/// </summary>
	public static GameManagerUtilities.ServerStatusFrame ReadServerstatusStream(BitStream stream)
	{
		GameManagerUtilities.ServerStatusFrame serverStatusFrame = new GameManagerUtilities.ServerStatusFrame();
		serverStatusFrame.FPS = stream.ReadSingle();
		serverStatusFrame.MinFrameFPS = stream.ReadSingle();
		serverStatusFrame.MaxFrameFPS = stream.ReadSingle();
		serverStatusFrame.LoadBalanceCycleRate = stream.ReadSingle();
		serverStatusFrame.LoadBalanceGuaranteedCycleRate = stream.ReadSingle();
		serverStatusFrame.ConnectionCount = stream.ReadInt16();
		serverStatusFrame.MaxConnections = stream.ReadInt16();
		serverStatusFrame.Connections = new List<GameManagerUtilities.ServerStatusFrame.ClientData>(serverStatusFrame.ConnectionCount);
		for (int i = 0; i < serverStatusFrame.ConnectionCount; i++)
		{
			// Object initializers run in written order, which here matches the writer's
			// per-session order: id, name, admin, ping, IP.
			GameManagerUtilities.ServerStatusFrame.ClientData item = new GameManagerUtilities.ServerStatusFrame.ClientData
			{
				SteamId = new CSteamID(stream.ReadUInt64()),
				PlayerName = stream.ReadString(),
				IsAdmin = stream.ReadBoolean(),
				Ping = stream.ReadInt32(),
				IP = stream.ReadString()
			};
			serverStatusFrame.Connections.Add(item);
		}
		serverStatusFrame.NetworkTrafficIn = stream.ReadDouble();
		serverStatusFrame.NetworkTrafficOut = stream.ReadDouble();
		serverStatusFrame.BitStreamsInUse = stream.ReadInt32();
		serverStatusFrame.UsedHeapSize = stream.ReadUInt32();
		serverStatusFrame.NetworkedObjects = stream.ReadInt32();
		serverStatusFrame.AIEntities = stream.ReadInt32();
		serverStatusFrame.Colliders = stream.ReadInt32();
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(" ---- Server Status ---- ");
		// "F" with no precision uses the culture's default number of decimals, usually two, so
		// 59.5 prints as "59.50".
		stringBuilder.AppendLine(" FPS: " + serverStatusFrame.FPS.ToString("F") + " (" + serverStatusFrame.MinFrameFPS.ToString("F") + " - " + serverStatusFrame.MaxFrameFPS.ToString("F") + ")");
		stringBuilder.AppendLine(" Load balancer cycle rate: " + serverStatusFrame.LoadBalanceCycleRate.ToString("F"));
		stringBuilder.AppendLine(" Load Balance Guaranteed cycle rate: " + serverStatusFrame.LoadBalanceGuaranteedCycleRate.ToString("F"));
		stringBuilder.AppendLine(" NetworkTrafficIn: " + serverStatusFrame.NetworkTrafficIn.ToString("F"));
		stringBuilder.AppendLine(" NetworkTrafficOut: " + serverStatusFrame.NetworkTrafficOut.ToString("F"));
		stringBuilder.AppendLine(" ConnectionCount: " + serverStatusFrame.ConnectionCount + " / " + serverStatusFrame.MaxConnections);
		stringBuilder.AppendLine(" BitStreamsInUse: " + serverStatusFrame.BitStreamsInUse);
		stringBuilder.AppendLine(" UsedHeapSize: " + serverStatusFrame.UsedHeapSize);
		stringBuilder.AppendLine(" NetworkedObjects: " + serverStatusFrame.NetworkedObjects);
		stringBuilder.AppendLine(" AIEntities: " + serverStatusFrame.AIEntities);
		stringBuilder.AppendLine(" Colliders: " + serverStatusFrame.Colliders);
		stringBuilder.AppendLine(string.Empty);
		stringBuilder.AppendLine("    -CLIENTS- ");
		int clientIndex = 0;
		foreach (GameManagerUtilities.ServerStatusFrame.ClientData current in serverStatusFrame.Connections)
		{
			// Each client line reads like "0:  name : steamid / ip    ping". The index counts from
			// 0 in list order.
			stringBuilder.AppendLine(string.Concat(new object[]
			{
				clientIndex,
				":  ",
				current.PlayerName,
				" : ",
				current.SteamId,
				" / ",
				current.IP,
				"    ",
				current.Ping
			}));
			clientIndex++;
		}
		stringBuilder.AppendLine(" ---- End Server Status ---- ");
		stringBuilder.AppendLine("This text has been copied to your clipboard.");
		string statusText = stringBuilder.ToString();
		Debug.Log(statusText);
		// A TextEditor reaches the system clipboard: Copy copies only the selection, so SelectAll
		// must come first.
		TextEditor textEditor = new TextEditor
		{
			text = statusText
		};
		textEditor.SelectAll();
		textEditor.Copy();
		return serverStatusFrame;
	}

	/// <summary>
	/// Returns null when there is no focused player. Unity's == null also treats a destroyed object
	/// as null.
	/// </summary>
	public static T PlayerComponent<T>() where T : Component
	{
		return (!(Singleton<GameManager>.Instance.FocusedPlayer == null)) ? Singleton<GameManager>.Instance.FocusedPlayer.GetComponent<T>() : ((T)((object)null));
	}

	public static string GetConfigurationPath()
	{
		// The trailing slash lets callers append a file name directly.
		return UnityEngine.Application.dataPath + "/config/";
	}

	/// <summary>
	/// Reads the whole file, splits it on semicolons and newlines, and runs each piece as a console
	/// command in file order. The first failing command is logged and rethrown, so no command after
	/// it runs.
	/// </summary>
	public static void ExecuteFile(string autoExecPath)
	{
		string fileText = File.ReadAllText(autoExecPath, Encoding.Default);
		if (!string.IsNullOrEmpty(fileText))
		{
			// RemoveEmptyEntries drops the empty pieces left between adjacent separators, such as
			// a semicolon followed by a newline.
			string[] commands = fileText.Split(new string[]
			{
				";",
				"\n",
				";\n",
				";\r\n"
			}, StringSplitOptions.RemoveEmptyEntries);
			string[] array2 = commands;
			for (int i = 0; i < array2.Length; i++)
			{
				string command = array2[i];
				if (!string.IsNullOrEmpty(command))
				{
					try
					{
						Singleton<ConsoleManager>.Instance.ExecuteCommand(command);
					}
					catch (Exception)
					{
						Debug.LogError(string.Format("Error executing autoexec.cfg, line failed at '{0}'", command));
						throw;
					}
				}
			}
		}
	}

	/// <summary>
	/// The identity is always set on the stat manager and the world-item interactor. Saved state is
	/// restored only when playerStream is non-null. The stream is read in this order: inventory
	/// items, an Int32 slot, then stat save data. The writer must keep the same order.
	/// </summary>
	public static void SyncPlayerEntity(BitStream playerStream, GameObject playerEnt, Vector3 spawnPosition, Quaternion spawnRotation, PlayerIdentity identity, int sceneTime, bool wasDead)
	{
		PlayerStatManager statManager = playerEnt.GetComponent<PlayerStatManager>();
		statManager.AttachedIdentity = identity;
		if (playerStream != null)
		{
			Inventory inventory = playerEnt.GetComponent<Inventory>();
			// Stat triggers are suspended until sceneTime + 10 while the inventory and stats below
			// are rebuilt.
			statManager.SuspendStatTriggers(sceneTime + 10);
			inventory.ChangeCapacity(499);
			inventory.ReadItemsFromStream(playerStream);
			playerEnt.GetComponent<FPSInputControllerServer>().ResetViewAngleServer(spawnRotation);
			int slot = playerStream.ReadInt32();
			playerEnt.GetComponent<EquippedHandlerServer>().SelectSlotSafe(slot);
			EntityStats entityStats = playerEnt.GetComponent<EntityStats>();
			entityStats.ReInitialize(true);
			// A failure while reading stats is logged and swallowed, so the player still spawns.
			// Nothing is read from playerStream after this point.
			try
			{
				entityStats.ReadSaveDataServer(playerStream);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
			// Only for a player who was dead, a second ReInitialize runs with false after the
			// saved stats are loaded.
			if (wasDead)
			{
				entityStats.ReInitialize(false);
			}
			// The TimeAlive effect is reset and then advanced once by 1, whatever was loaded.
			IEntityFluidEffect fluidEffect = entityStats.GetFluidEffect(EEntityFluidEffectType.TimeAlive);
			fluidEffect.Reset(true);
			fluidEffect.Think(1f);
			// Invalidation comes after all restoring so that both inventory and equipment reflect
			// the final state.
			inventory.Invalidate(false);
			playerEnt.GetComponent<EquippedHandlerServer>().AggressiveInvalidate();
		}
		playerEnt.GetComponent<WorldItemInteractServer>().OwnerIdentity = identity;
	}

	public static GameObject GetPlayerEntity(NetworkPlayer sender)
	{
		// The "as" cast gives null when localData is unset or is not a GameObject.
		return sender.localData as GameObject;
	}

	/// <summary>
	/// Plain data holder that ReadServerstatusStream fills, in the order FillServerstatusStream
	/// writes.
	/// </summary>
	public class ServerStatusFrame
	{
		public class ClientData
		{
			public CSteamID SteamId;

			public string PlayerName;

			public bool IsAdmin;

			public bool IsConnected;

			public int Ping;

			public string IP;
		}

		public float FPS;

		public double NetworkTrafficIn;

		public double NetworkTrafficOut;

		public int ConnectionCount;

		public int MaxConnections;

		/// <summary>
		/// ReadServerstatusStream adds one entry per player record, so after reading its length
		/// equals ConnectionCount.
		/// </summary>
		public List<GameManagerUtilities.ServerStatusFrame.ClientData> Connections;

		public float LoadBalanceCycleRate;

		public int BitStreamsInUse;

		public uint UsedHeapSize;

		public int NetworkedObjects;

		public int AIEntities;

		public int Colliders;

		public float LoadBalanceGuaranteedCycleRate;

		public float MinFrameFPS;

		public float MaxFrameFPS;
	}

}
