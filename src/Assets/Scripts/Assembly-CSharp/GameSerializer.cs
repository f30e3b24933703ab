/*
 * Saves the server's players, world objects and structures to a compressed file, and reads them
 * back at startup. SaveServer guards against overlapping saves and runs SaveServerRoutine. That
 * routine syncs players and gathers identity, structure and world-object snapshots into shared
 * lists on the main thread. An async save then raises _pendingSave, and the background thread
 * started in Start writes the file. A sync save writes the file at once. SaveFromPending sets the
 * file layout, and LoadCurrent, LoadPlayers and LoadWorld read it back in the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using UnityEngine;
using Debug = UnityEngine.Debug;

using uLink;
using BitStream = uLink.BitStream;

using Steamworks;
using Modding;

using HurtworldSerialization;
public class GameSerializer : Singleton<GameSerializer> {
	
	/// <summary>
	/// True while LoadCurrent runs; set at its start and cleared after players and world are read.
	/// </summary>
	public bool IsLoading;
	/// <summary>
	/// Keeps the background save thread looping; OnDestroy clears it so the thread exits after its
	/// current 500 ms sleep.
	/// </summary>
	public bool Active;
	/// <summary>
	/// When true, LoadWorld logs and skips an object or structure whose read throws, instead of
	/// rethrowing and aborting the load.
	/// </summary>
	public static bool ForceLoad = false;

	/// <summary>
	/// Version read from the head of the loaded file; LoadWorld uses it to decide whether structure
	/// records carry a LastModified value.
	/// </summary>
	public Version CurrentlyLoadedSavegameVersion;

	/// <summary>
	/// Saves whose version is at or below this one are handed to DoWipe on load instead of being
	/// read.
	/// </summary>
	public System.Version LastIncompatibleVersion
	{
		get { return new Version(0, 3, 5, 3); }
	}

	/// <summary>
	/// One buffer reused for every save; SaveFromPending clears it before writing and compresses
	/// its raw data afterwards.
	/// </summary>
	private readonly BitStreamPooled _saveStream = new BitStreamPooled();

	private readonly List<StructureManagerServer> _structureManagerCache;
	
	/// <summary>
	/// These snapshot lists are filled on the main thread by SaveServerRoutine, then read and
	/// cleared by SaveFromPending, which may run on the save thread.
	/// </summary>
	private readonly List<GameObjectSerializationContainer> _genericContainers;
	private readonly List<StructureSerializationContainer> _structureContainers;
	private readonly List<PlayerIdentity> _identityList = new List<PlayerIdentity>();

	private readonly List<GameObjectSerializer> _serializationCache;
	
	/// <summary>
	/// Creation stamp from DateTimeX; -1 until LoadServer sets it. It is written into every save
	/// and compared with WipeInterval on load.
	/// </summary>
	public int CurrentSaveCreationTimestamp = -1;

	/// <summary>
	/// Handle of the running SaveServerRoutine; while it is non-null, SaveServer refuses a second
	/// save and CancelCurrentSave can stop it.
	/// </summary>
	private Coroutine _currentSaveCoroutine;

	/// <summary>
	/// Raised by an async save once the snapshots are ready; the save thread polls it, and
	/// SaveFromPending clears it.
	/// </summary>
	private bool _pendingSave;
	/// <summary>
	/// True from the start of snapshot collection until the file is written, covering both the
	/// main-thread and background phases.
	/// </summary>
	private bool _isSaving;
	private string _filename;

	private Thread _savegameThread;
	/// <summary>
	/// Time.time of the last backup; it starts at 0, so the first backup happens once Time.time
	/// passes the interval.
	/// </summary>
	private float _lastBackupSave;

	public GameSerializer()
	{
		_genericContainers = new List<GameObjectSerializationContainer>();
		_structureContainers = new List<StructureSerializationContainer>();
		_structureManagerCache = new List<StructureManagerServer>();
		_serializationCache = new List<GameObjectSerializer>();

		_pendingSave = false;
	}

	/// <summary>
	/// The thread must exist before Update runs while hosting, otherwise Update quits the
	/// application.
	/// </summary>
	public void Start() {
		Active = true;
		
		StartCoroutine(this.AutoSaveServer());
		_savegameThread = Loom.StartSingleThread(SaveGameThread, System.Threading.ThreadPriority.Normal, true);
	}

	private IEnumerator AutoSaveServer() {
		// The first autosave is tried 500 seconds after Start; after that the loop waits 300
		// seconds between attempts.
		yield return new WaitForSeconds(500f);

		while (true) {
			var config = GameManager.Instance.ServerConfig;
			if (GameManager.Instance.GameState == EGameState.Hosting && !GameManager.Instance.IsShuttingDown() && config.AutosaveEnabled) {
				// Yields until snapshot collection ends; with an async save the disk write may
				// still happen later on the save thread.
				yield return StartCoroutine(this.SaveServer("autosave_" + config.Map));

				// Example: interval 3600, last backup at 1000, Time.time 4700 gives 3700 > 3600,
				// so a backup is made and the stamp moves to 4700.
				if (config.AutoBackupInterval > 0 && Time.time - _lastBackupSave > config.AutoBackupInterval) {
					
					SerializationUtilities.Backup("autosave_" + config.Map);
					_lastBackupSave = Time.time;
				}
			}

			yield return new WaitForSeconds(300);
		}
	}

	//this thread will run checking for save inputs while the game is running.
	private void SaveGameThread()
	{
		Thread.Sleep(5);

		// Polls every 500 ms; a pending save is only written while hosting, so the flag stays
		// raised at other times.
		while (Active) {
			if (GameManager.Instance.GameState == EGameState.Hosting && this._pendingSave) {
				SaveFromPending();
				// The log call is sent to the main thread through Loom instead of running on this
				// thread.
				Loom.DispatchToMainThread (() => Debug.Log ("Writing to disk completed from background thread"), false, true);
			}

			Thread.Sleep (500);
		}
	}


	public void Update() {
		if (GameManager.Instance.GameState == EGameState.Hosting) {
			// A dead or missing save thread while hosting ends the process, because async saves
			// are only written by that thread.
			if (this._savegameThread == null || !this._savegameThread.IsAlive) {
				Debug.LogError ("Save thread was null! Restarting now.");
				Application.Quit();
			}
		}
	}

	/// <summary>
	/// The order written here is the file format: version, mod data, player identities, creation
	/// timestamp, world objects, then structures.
	/// </summary>
	private void SaveFromPending()
	{
		_saveStream.Clear();
		var stream = this._saveStream.Stream;
		
		try {
			stream.Write (GameManager.Instance.Version);
			ModManagerServer.Instance.WriteToStream (stream);
			
			//save the player's identities
			stream.WriteInt32 (_identityList.Count);
			for (int i = 0; i < _identityList.Count; i++) {
				var identity = _identityList [i];
				
				stream.WriteUInt64 (identity.SteamId.m_SteamID);
				stream.WriteString(identity.Name);
				
				// A presence flag comes before the optional player state, so LoadPlayers knows
				// whether a byte block follows.
				if (identity.PlayerStateByes == null) {
					stream.WriteBoolean(false);
				} else {
					stream.WriteBoolean(true);
					stream.WriteBytes(identity.PlayerStateByes);
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log("Exception in Player serialize A " + e.Message + " " + e.StackTrace);
			// Rethrown after logging, so the file write and the resets below are skipped.
			throw;
		}

		try
		{
			stream.WriteInt32 (CurrentSaveCreationTimestamp);
			//save the world
			stream.WriteInt32 (_genericContainers.Count);
			for (int i = 0; i < _genericContainers.Count; i++) {
				var container = _genericContainers [i];
				stream.WriteString(container.PrefabName);
				stream.WriteVector3(container.Position.V3);
				stream.WriteQuaternion(container.Rotation.Q);
				
				stream.WriteInt32(container.ComponentData.Length);
				for (int j = 0; j < container.ComponentData.Length; j++)
				{
					SerializationComponentCustomData data = container.ComponentData[j];
					stream.WriteString(data.ComponentType);
					stream.WriteBytes(data.Data);
				}
			}
			
			stream.WriteInt32 (_structureContainers.Count);
			for (var i = 0; i < _structureContainers.Count; i++) {
				var container = _structureContainers [i];
				
				stream.WriteVector3 (container.Position.V3);
				stream.WriteQuaternion (container.Rotation.Q);
				stream.WriteInt32 (container.LastModified);
				
				stream.WriteInt32 (container.AttachmentCount);
				for (int j = 0; j < container.AttachmentCount; j++) {
					var attachment = container.Attachments [j];
					
					attachment.Identifier.Serialise (stream);
					stream.WriteUInt16 (attachment.Type);
					
					stream.WriteVector3 (attachment.Position.V3); 
					stream.WriteQuaternion (attachment.Rotation.Q);
					
					stream.WriteByte ((byte)attachment.LocalAttachmentIndex);
					
					// Properties are written for every attachment here, preceded by a true flag.
					stream.WriteBoolean(true);
					attachment.Properties.Serialize (stream);
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log("Exception in World serialize A " + e.Message + " " + e.StackTrace);
			throw;
		}

		// Writes <save path><filename>.hwb with the compressed raw buffer, on whichever thread
		// called this method.
		File.WriteAllBytes(SerializationUtilities.GetSavePath() + _filename+".hwb",
				Compressor.Compress(this._saveStream.Stream._data));

		// Clearing the snapshots and then the flags marks the save finished; SaveServerRoutine
		// refills the lists for the next save.
		_genericContainers.Clear();
		_structureContainers.Clear();
		_identityList.Clear();



		_pendingSave = false;
		_isSaving = false;
	}

	public override void OnDestroy() {
		base.OnDestroy();
		Active = false;
	}

	public bool IsSaving() {
		return _isSaving;
	}

	/// <summary>
	/// Entry point for saves. With async false, the whole save, disk write included, finishes
	/// inside this coroutine.
	/// </summary>
	public IEnumerator SaveServer(string filename, bool async = true) {
		if (_currentSaveCoroutine != null) {
			Debug.Log("There is already a save in progress");
			yield break;
		}

		// The handle is stored before yielding, so a concurrent call hits the guard above.
		_currentSaveCoroutine = StartCoroutine(SaveServerRoutine(filename, async));

		yield return _currentSaveCoroutine;

		_currentSaveCoroutine = null;
	}

	private IEnumerator SaveServerRoutine(string filename, bool async = true) {
		if (_isSaving) {
			Debug.Log("Save aborted, already one in progress");
			yield break;
		}
		
		Exception exception;
		// Without write access the server quits, since it would have no way to store saves.
		if(!SerializationUtilities.HasWritePermissionOnSaveDir(out exception))
		{
			Debug.LogError(string.Format("Unable to save game, make sure you have sufficient file priviliges.\n{0}", exception.ToString()));
			GameManager.Instance.Quit(0);
			yield break;
		}

		_isSaving = true;

		Debug.Log("Starting game save to file "+ SerializationUtilities.GetSavePath() + filename + ".hwb");

		this._filename = filename;

		// Make sure that all the player positions are synced before beginning the transfer
		foreach (var player in GameManager.Instance.GetIdentifierMap().Values) {
			// A failing player is logged and skipped, so the others are still synced.
			try {
				player.WriteFromEntity();
			} catch (Exception e) {
				Debug.Log("Exception in save coroutine C " + e.Message + " " + e.StackTrace);
			}
		}

		// In async mode each yield spreads the work over frames: one step per phase, per structure
		// manager and per world object.
		if (async)
			yield return null;

		try {
			this._identityList.Clear();
			// Snapshot of the identity map, taken after the entity sync above.
			this._identityList.AddRange(GameManager.Instance.GetIdentifierMap().Select(x => x.Value.Clone()));
			
		} catch (Exception e) {
			Debug.Log("Exception in save coroutine D " + e.Message + " " + e.StackTrace);
		}



		if (async)
			yield return null;

		var structureEnumerator = RefTrackedBehavior<StructureManager>.GetEnumerator();
		this._structureManagerCache.Clear();
		while (structureEnumerator.MoveNext())
			this._structureManagerCache.Add((structureEnumerator.Current.Value as StructureManagerServer));

		this._structureContainers.Clear();
		var structureList = this._structureContainers;
			
		//Serialize and store the structures
		for (var i = 0; i < this._structureManagerCache.Count; i++)
		{
			var manager = this._structureManagerCache[i];

			if (manager == null)
				continue;

			try
			{
				var newObject = manager.GetSerializationContainer();
				if (newObject != null)
					structureList.Add(newObject);

			}
			catch (Exception e)
			{
				Debug.Log("Exception in save coroutine A " + e.Message + " " + e.StackTrace);
			}

			if (async)
				yield return null;
		}


		//Serialize and store the normal worldobjects
		_serializationCache.Clear();
		var serializationObjectsEnum = RefTrackedBehavior<GameObjectSerializer>.GetEnumerator();
		while (serializationObjectsEnum.MoveNext())
			this._serializationCache.Add(serializationObjectsEnum.Current.Value);
				
		_genericContainers.Clear();
		var worldObjectList = this._genericContainers;
		for (var i = 0; i < this._serializationCache.Count; i++) {
			try
			{
				var worldObject = _serializationCache [i];

				// The Equals(null) check catches Unity objects that were destroyed but whose C#
				// reference is still non-null.
				if (worldObject != null && !worldObject.Equals(null))
				{
					var newObject = worldObject.GetContainer();

					if (newObject != null)
						worldObjectList.Add(newObject);
				}
			}
			catch (Exception e)
			{
				Debug.Log("Exception in save coroutine B " + e.Message + " " + e.StackTrace);
			}

			if (async)
				yield return null;
		}
		
		//Write the serialized data to the file
		if (async) {
			Debug.Log ("Finished writing containers for save, waiting on save thread");
			this._pendingSave = true;
		}
		else {
			Debug.Log ("Finished writing containers for save, starting writing to disk");
			try {
				SaveFromPending();
			}
			finally {
				_isSaving = false;
			}

			Debug.Log ("Writing to disk completed from main thread");
		}

		this._currentSaveCoroutine = null;
	}

    
	public void LoadServer(string filename)
	{
        string filePath = SerializationUtilities.GetSavePath() + filename + ".hwb";
        // A missing file starts a fresh world stamped with the current UTC time; an unreadable
        // file quits the application below.
        if (!File.Exists(filePath))
        {
            CurrentSaveCreationTimestamp = DateTimeX.ToUtcInt(DateTime.UtcNow);
            Debug.Log(string.Format("No savegame found at {0}, starting new server at time {1}.", SerializationUtilities.GetSavePath() + filename, DateTimeX.FromUTCInt(CurrentSaveCreationTimestamp)));

			return;
        }

		Debug.Log("Loading server state from file " + filePath);

		var identifierMap = GameManager.Instance.GetIdentifierMap();

        {
			BitStream stream;
            try
            {
				var fileBytes = File.ReadAllBytes(filePath);
				// Decompression restores the layout that SaveFromPending wrote.
				stream = new BitStream(Compressor.Decompress(fileBytes), false);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("Loading savegame failed\n{0}\n{1}", e.Message, e.StackTrace));

                Application.Quit();
                return;
            }


			LoadCurrent(stream, identifierMap, filename);
		}
	}

	private void LoadCurrent(BitStream loadStream, Dictionary<CSteamID, PlayerIdentity> identifierMap, string filename)
	{
		IsLoading = true;
		// The version is the first record, so it is read before any compatibility decision.
		CurrentlyLoadedSavegameVersion = loadStream.Read<System.Version>();
		Debug.Log("Saved with version " + CurrentlyLoadedSavegameVersion);

		if (CurrentlyLoadedSavegameVersion <= LastIncompatibleVersion)
		{
			Debug.LogError("This save is incompatible with the latest version of Hurtworld. Moving savegame to AutoWipes folder and loading a fresh game.");
			SerializationUtilities.DoWipe(SerializationUtilities.GetSavePath() + filename);
			return;
		}

		// Reads the mod block written by ModManagerServer; a false result stops the server.
		if (!ModManagerServer.Instance.SaveDependenciesLoaded(loadStream))
		{
			Debug.LogError("Failed to load server due to it depending on missing mods!");
			Application.Quit();
			return;
		}

		//Load the player which have been shifted to beginning of file
		//Player want to connect when saving mid flight in the stream bytes
		try
		{
			// Players are read before the world because LoadWorld builds sleepers from the
			// identities loaded here.
			LoadPlayers(loadStream, identifierMap);
		}
		catch (Exception e)
		{
			Debug.LogError(string.Format("Loading player saves failed\n{0}\n{1}", e.Message, e.StackTrace));
			
			if (e.InnerException != null)
			{
				Debug.LogError(e.InnerException.Message + " " + e.StackTrace);
			}
			
			Application.Quit();
		}


		//finally, the world
		try
		{
			LoadWorld(loadStream, SerializationUtilities.GetSavePath() + filename, this.CurrentlyLoadedSavegameVersion);
		}
		catch (Exception e)
		{
			Debug.LogError(string.Format("Loading world failed\n{0}\n{1}", e.Message, e.StackTrace));

			if (e.InnerException != null)
				Debug.LogError(e.InnerException.Message);

			Application.Quit();
		}

		IsLoading = false;
	}

	/// <summary>
	/// Each identity replaces any map entry for its Steam ID; a player already connected under that
	/// ID is sent a disconnect so they rejoin with the loaded state.
	/// </summary>
	private void LoadPlayers(BitStream loadStream, Dictionary<CSteamID, PlayerIdentity> identifierMap)
	{
		var numPlayers = loadStream.ReadInt32();
		
		for (var i = 0; i < numPlayers; i++)
		{
			PlayerIdentity identity = new PlayerIdentity();
			identity.SteamId = new CSteamID(loadStream.ReadUInt64());
			identity.Name = loadStream.ReadString();

			if (loadStream.ReadBoolean())
				identity.PlayerStateByes = loadStream.ReadBytes();
			else
				identity.PlayerStateByes = null;

			var player = GameManager.Instance.GetNetworkPlayerBySteamId(identity.SteamId);

			//disconnect any players that we're waiting on to connect
			if (player != null)
				StartCoroutine(GameManager.Instance.DisconnectPlayerSync(player.Value, "Server loading savegame, please reconnect"));

			identifierMap[identity.SteamId] = identity;
			GameManager.Instance.OverwriteIdentity(identity.SteamId, identity);
		}

		Debug.Log("Loaded " + numPlayers + " Player Identities Successfully");
	}

	//This method assumes the player file loading has already completed.
	private void LoadWorld(BitStream loadStream, string filename, System.Version version)
	{
        int timestamp = loadStream.ReadInt32();
        // A stored stamp that is not positive is replaced by the current time, which restarts the
        // wipe clock.
        CurrentSaveCreationTimestamp = timestamp > 0 ? timestamp : DateTimeX.ToUtcInt(DateTime.UtcNow);
        Debug.Log(string.Format("This save was created at {0} and will wipe at {1}", DateTimeX.FromUTCInt(CurrentSaveCreationTimestamp), DateTimeX.FromUTCInt(CurrentSaveCreationTimestamp + GameManager.Instance.ServerConfig.WipeInterval)));

        ServerConfig config = GameManager.Instance.ServerConfig;
        // Example: created at 1000, WipeInterval 500, now 1600 is past 1500. With AutoWipe the
        // save is wiped and loading stops; without it only a warning is logged.
        if(config.WipeInterval > 0 && CurrentSaveCreationTimestamp > 0 && DateTimeX.ToUtcInt(DateTime.UtcNow) > CurrentSaveCreationTimestamp + config.WipeInterval)
        {
            if(config.AutoWipe)
            {
                SerializationUtilities.DoWipe(filename);
                return;
            }
            else
            {
                Debug.LogWarning("This server is due for a scheduled manual wipe!");
            }
        }



		int gameObjectLength = loadStream.ReadInt32();
		for (int i = 0; i < gameObjectLength; i++) {
			try
            {
                //Read back the serialized object and re-instantiate it in the scene
				
                GameObjectSerializationContainer container = new GameObjectSerializationContainer();

				container.PrefabName = loadStream.ReadString();
				container.Position.Fill(loadStream.ReadVector3());
				container.Rotation.Fill(loadStream.ReadQuaternion());

				int componentDataLength = loadStream.ReadInt32();
				container.ComponentData = new SerializationComponentCustomData[componentDataLength];
				for (int j = 0; j < componentDataLength; j++)
				{
					container.ComponentData[j] = new SerializationComponentCustomData
					{
						ComponentType = loadStream.ReadString(),
						Data = loadStream.ReadBytes()
					};
				}
                
                // The whole record is read before the NaN check, so skipping it keeps the stream
                // aligned on the next object.
                if (container.Position.V3.IsNan())
                {
                    Debug.LogError(string.Format("NaN detected in position of {0}, this prefab instance will not be loaded\nprobable loss of data", container.PrefabName));
                    continue;
                }

				// The prefab is spawned by name at the saved pose before its component data is
				// applied.
				GameObject newObject = Singleton<HNetworkManager>.Instance.NetInstantiate(container.PrefabName, container.Position.V3, container.Rotation.Q, GameManager.GetSceneTime());
				GameObjectSerializer newObjectSerializer = newObject.GetComponent<GameObjectSerializer>();
				
				if (newObjectSerializer == null)
					Debug.LogError("Object doesn't have a GameObjectSerializer", newObject);
                else
				    newObjectSerializer.LoadFromContainer(container);
			}
			catch (Exception e)
			{
				if (!ForceLoad)
					throw;

				Debug.LogError("SAVE DATA HAS BEEN LOST IN FORCED LOAD");
				Debug.LogException(e);
			}
		}

		//create and load the structures
		StructureManagerServer structureManager = 
			Singleton<HNetworkManager>.Instance.NetInstantiate("StructureManager", Vector3.zero, Quaternion.identity, GameManager.GetSceneTime())
			.GetComponent<StructureManagerServer>();

		int structuresLength = loadStream.ReadInt32();

		//create the singleton structure container
		var structureContainer = new StructureSerializationContainer();

		for (int i = 0; i < structuresLength; i++)
		{
			try
			{
				structureContainer.Position.Fill(loadStream.ReadVector3());
				structureContainer.Rotation.Fill(loadStream.ReadQuaternion());
				
				if (version >= new Version(0,3,6,4))
				{
					structureContainer.LastModified = loadStream.ReadInt32();
				}
				else
				{
					structureContainer.LastModified = DateTimeX.ToUtcInt(DateTime.UtcNow);
				}

				int attachmentLength = loadStream.ReadInt32();
				structureContainer.Reset();
				for (int j = 0; j < attachmentLength; j++)
				{
					var attachment = structureContainer.AddAttachment(loadStream);

					// Dirty attachments read a property block from the stream; the others get
					// default properties and are marked IsDefault.
					if (attachment.IsDirty)
						attachment.Properties = new AttachmentProperties(loadStream);
					else
						attachment.Properties = new AttachmentProperties();

					attachment.Properties.IsDefault = !structureContainer.Attachments[j].IsDirty;
				}
				
				structureManager.ReadSerializationContainer(structureContainer, version);
			}
			catch (Exception e)
			{
				if (!ForceLoad)
					throw;

				Debug.LogError("SAVE DATA HAS BEEN LOST IN FORCED LOAD");
				Debug.LogException(e);
			}
		}
		
		//get rid of the structure manager, 
		Singleton<HNetworkManager>.Instance.NetDestroy(structureManager.uLinkNetworkView());

		//finally end the batch mode of all the managers to save on performance when constructing many constructs
		var enumerator = RefTrackedBehavior<StructureManager>.GetEnumerator();
		// Batch mode is ended on every tracked manager once all structures are in.
		while (enumerator.MoveNext())
		{
			var manager = enumerator.Current.Value;

			manager.EndBatchMode(false);
		}

		Debug.Log("Loaded " + structuresLength + " Constructed Objects Identities Successfully");

		//As part of the rollback that has spawned players onto bad terrain, we'll also save their last known position in a crate writeen defensively
		//This way if they do die within 15s logging back in, they'll at least have been able to save their items
		//technically it's doable for players without sleepers to log in, sleeper the world in a second, and then disconnect but if any 3rd party scripts
		//end up doing that then it can be easily mitigated because sleepers don't count towards population
		var idenityEnumerator = GameManager.Instance.GetIdentifierMap().GetEnumerator();
		int playerSleepersLoaded = 0;
		while (idenityEnumerator.MoveNext()) {
			var identity = idenityEnumerator.Current.Value;

			// A sleeper is made only for a player who is not already sleeping and has saved state;
			// a leading true flag in that state skips the player.
			if (!SleeperCrate.IsSleeping(identity) && identity.PlayerStateByes != null)
			{
				var playerStream = new BitStream(identity.PlayerStateByes, false);
				if (playerStream.ReadBoolean())
					continue;

				var position = playerStream.ReadVector3();
				var rotation = playerStream.ReadQuaternion();

                if (position.IsNan())
                {
                    Debug.LogError(string.Format("{0}'s position had NaN, skipping creating defensive sleeper\nid64:{1}", identity.Name, identity.SteamId));
                    continue;
                }

				SleeperCrate.CreateSleeper(identity, position, rotation);
				playerSleepersLoaded++;
			}
		}

		if(playerSleepersLoaded > 0)
			Debug.Log(string.Format("Created {0} sleepers defensively", playerSleepersLoaded));

	}

	/// <summary>
	/// Stops only the snapshot coroutine; a save already handed to the save thread through
	/// _pendingSave is still written.
	/// </summary>
	public void CancelCurrentSave()
	{
		if(_currentSaveCoroutine != null)
		{
			StopCoroutine(_currentSaveCoroutine);
			_currentSaveCoroutine = null;
			_isSaving = false;
			Debug.Log("Cancelled currently processing save.");
		}
		else
		{
			Debug.Log("Attempted to cancel save but there didn't seem to be one in progress.");
		}
	}
}
