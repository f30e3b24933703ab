/*
 * Holds the server settings read from XML. Most fields map to attributes, while the last six have
 * no attribute and so XmlSerializer writes them as child elements. XmlSerializer constructs the
 * object before filling it, so the constructor's values act as defaults for anything missing from
 * the file. Fields the constructor does not set, such as Map, Password, AutoWipe and SleeperNames,
 * default to null, zero or false.
 */
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class ServerConfig
{
	[XmlAttribute(AttributeName="Map")]
	public string Map;
	[XmlAttribute(AttributeName="Mode")]
	public EServerGameMode Mode;
	[XmlAttribute(AttributeName="Tag")]
	public int Tag;
	[XmlAttribute(AttributeName="Password")]
	public string Password;
	[XmlAttribute(AttributeName="GameName")]
	public string GameName;
	[XmlAttribute(AttributeName="Port")]
	public int Port;
	[XmlAttribute(AttributeName="MasterServerPort")]
	public int MasterServerPort;
	[XmlAttribute(AttributeName="MaxPlayers")]
	public int MaxPlayers;
	[XmlAttribute(AttributeName="TargetFPS")]
	public int TargetFPS;
	/// <summary>
	/// SleeperCrate reads this when a sleeper crate is destroyed to decide what the offline
	/// player's inventory drops.
	/// </summary>
	[XmlAttribute(AttributeName="LootMode")]
	public EServerPlayerLootMode PlayerLootMode;
	[XmlAttribute(AttributeName="FrameBudget")]
	public float FrameBudget;
	[XmlAttribute(AttributeName="AutoBackupInterval")]
	public float AutoBackupInterval;
	[XmlAttribute(AttributeName="CombatLogTimeout")]
	public float CombatLogTimeout;
	[XmlAttribute(AttributeName="RespawnTimeCooldownIncrement")]
	public float RespawnTimeCooldownIncrement;
	[XmlAttribute(AttributeName="RespawnTimeCooldownSpeed")]
	public float RespawnTimeCooldownSpeed;
	[XmlAttribute(AttributeName="EnforceEac")]
	public bool EnforceEac;
	[XmlAttribute(AttributeName="AutoWipe")]
	public bool AutoWipe;
	[XmlAttribute(AttributeName="WipeInterval")]
	public int WipeInterval;
	[XmlAttribute(AttributeName="FriendlyMapName")]
	public string FriendlyMapName;
	[XmlAttribute(AttributeName="ChatSpamBudget")]
	public float ChatSpamBudget;
	[XmlAttribute(AttributeName="ChatConnectionMessagesEnabled")]
	public bool ChatConnectionMessagesEnabled;
	[XmlAttribute(AttributeName="ChatDeathMessagesEnabled")]
	public bool ChatDeathMessagesEnabled;
	[XmlAttribute(AttributeName="SpawnerCellUpdatesPerFrame")]
	public int SpawnerCellUpdatesPerFrame;
	[XmlAttribute(AttributeName="MaxPing")]
	public int MaxPing;
	[XmlAttribute(AttributeName="BoundIP")]
	public string BoundIP;
	[XmlAttribute(AttributeName="StakeDeauthTime")]
	public float StakeDeauthTime;
	[XmlAttribute(AttributeName="VehicleDecayTime")]
	public float VehicleDecayTime;
	[XmlAttribute(AttributeName="ServerAccountToken")]
	public string ServerAccountToken;
	[XmlAttribute(AttributeName="AfkKickTime")]
	public float AfkKickTime;
	[XmlAttribute(AttributeName="DeferredSpawnFrameBudget")]
	public float DeferredSpawnFrameBudget;
	/// <summary>
	/// SleeperCrate.CreateSleeper and OnPlayerSpawn check this to choose the crate prefab and to
	/// decide whether a returning player's crate state is restored.
	/// </summary>
	public bool SleepersEnabled;
	public float SpawnFatigueTime;
	/// <summary>
	/// When true, SleeperCrate shows the player's name on the crate's sign.
	/// </summary>
	public bool SleeperNames;
	public bool AggressiveEmptyRestart;
	public bool AutosaveEnabled;
	/// <summary>
	/// When empty, SerializationUtilities.GetSavePath uses the folder above the data folder
	/// instead.
	/// </summary>
	public string SavePath;

	public ServerConfig()
	{
		this.GameName = "New Hurtworld Server";
		this.Port = 12871;
		this.MasterServerPort = 12881;
		this.MaxPlayers = 50;
		this.TargetFPS = 80;
		this.PlayerLootMode = EServerPlayerLootMode.BackpackOnlyWithInfamy;
		this.FrameBudget = 100f;
		this.AutoBackupInterval = -1f;
		this.CombatLogTimeout = 5f;
		this.RespawnTimeCooldownIncrement = 10f;
		this.RespawnTimeCooldownSpeed = -0.1f;
		this.EnforceEac = true;
		this.WipeInterval = -1;
		this.ChatSpamBudget = 500f;
		this.ChatConnectionMessagesEnabled = true;
		this.ChatDeathMessagesEnabled = true;
		this.SpawnerCellUpdatesPerFrame = 10;
		this.MaxPing = 9999;
		this.BoundIP = string.Empty;
		this.StakeDeauthTime = 432000f;
		this.VehicleDecayTime = 10800f;
		this.AfkKickTime = 900f;
		this.DeferredSpawnFrameBudget = 5f;
		this.SleepersEnabled = true;
		this.SpawnFatigueTime = 1200f;
		this.AutosaveEnabled = true;
		this.SavePath = string.Empty;
	}
}
