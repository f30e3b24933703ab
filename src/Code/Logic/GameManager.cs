/*
 * Builds the game's manager objects at startup and drives the whole session lifecycle: hosting a
 * server, connecting as a client, loading and unloading levels, and tearing everything back down.
 * Awake creates the shared managers, giving some of them fixed network view ids, and then adds
 * either the server-only managers or the client UI. Start runs the config file and command-line
 * commands; on headless builds a background thread reads console lines, which Update executes on
 * the main thread. A client sends a Steam ticket in its login data, and the server checks it,
 * creates a session, tells the client the map, and spawns the player once the client reports the
 * level loaded. ResetGame is the shared teardown, and it always ends back in the Ready state.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Modding;
using Steamworks;
using UI;
using UnityEngine;
using BitStream = uLink.BitStream;
using Network = uLink.Network;
using NetworkConnectionError = uLink.NetworkConnectionError;
using NetworkDisconnection = uLink.NetworkDisconnection;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using NetworkPlayer = uLink.NetworkPlayer;
using NetworkView = uLink.NetworkView;
using NetworkViewID = uLink.NetworkViewID;
using RPCMode = uLink.RPCMode;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Raised by SetState with the previous and new state. SetState does not compare them, so
    /// handlers can receive equal old and new values.
    /// </summary>
    public delegate void GameStateChangeEvent(EGameState oldState, EGameState newState);

    /// <summary>
    /// Scene time is counted in ticks at this rate, so one second of Time.time is 20 ticks.
    /// </summary>
    private const int TicksPerSecond = 20;
    /// <summary>
    /// These fixed view ids are applied through AddView, so every peer uses the same ids for these
    /// scene objects without any network instantiation. Passing 0 to Create means no view is added.
    /// </summary>
    private const int GameManagerViewId = 1;
    private const int HNetworkManagerViewId = 2;
    private const int ConsoleManagerViewId = 3;
    private const int GlobalItemManagerViewId = 4;
    private const int TimeManagerViewId = 5;
    private const int AlertManagerViewId = 6;
    private const int ConstructionManagerViewId = 7;
    /// <summary>
    /// Seconds RegisterWithMasterServer waits after each heartbeat call finishes, so heartbeats are
    /// at least this far apart.
    /// </summary>
    private const float MasterServerHeartBeatInterval = 60f;

    public event GameStateChangeEvent OnGameStateChange;
    public event Action OnGameReset;
    public event Action OnLevelLoadStart;
    public event Action OnLevelLoadFinish;
    public event Action<PlayerSession> OnPlayerSpawned;
    public event Action<PlayerSession> OnPlayerDisconnected;

    public ServerConfig ServerConfig = new ServerConfig();
    public bool HeadlessBuild;
    /// <summary>
    /// Number of ticks added to an entity's current time when TeleportPlayer schedules its teleport
    /// event.
    /// </summary>
    public int NetEventFutureTickOffset = 10;
    public GameObject FocusedPlayer;
    public Rewired.Player CurrentPlayerInput;
    /// <summary>
    /// The server compares this as a string with the version in a client's login data.
    /// UpdateMasterServer also packs it into one integer.
    /// </summary>
    public Version Version = new Version(0, 3, 8, 5);
    public string GameName = "Hurtworld";
    public CSteamID LocalIdentifier;
    /// <summary>
    /// Name of the prefab SpawnPlayer passes to NetInstantiate for each player entity.
    /// </summary>
    public string PlayerPrefab = "Player";

    public EGameState GameState { get; private set; }
    public string LoadingText { get; set; }
    public float LoadingProgress { get; set; }
    public AssetBundle ShaderBundle { get; set; }

    /// <summary>
    /// Offset added to the tick count derived from Time.time. It is set by ResetSceneTime and is
    /// static, so every GameManager shares it.
    /// </summary>
    private static int _sceneTimeOffset;

    /// <summary>
    /// Holds one entry per connected player. Entries are added in uLink_OnPlayerConnected and
    /// removed on disconnect or by ResetGame.
    /// </summary>
    private readonly Dictionary<NetworkPlayer, PlayerSession> _sessions = new Dictionary<NetworkPlayer, PlayerSession>();
    /// <summary>
    /// Keyed by Steam ID and kept across connections, so a reconnecting player gets the same
    /// identity back. ResetGame keeps these entries but clears their ConnectedSession.
    /// </summary>
    private readonly Dictionary<CSteamID, PlayerIdentity> _identities = new Dictionary<CSteamID, PlayerIdentity>();
    /// <summary>
    /// Steam IDs granted admin through SetAdmin. Each new session reads this set when it is
    /// created, and ResetGame does not clear it.
    /// </summary>
    private readonly HashSet<CSteamID> _admins = new HashSet<CSteamID>();
    /// <summary>
    /// Every view created through AddView, kept so it can be registered with HNetworkManager when
    /// hosting or after connecting.
    /// </summary>
    private readonly List<NetworkView> _sceneViews = new List<NetworkView>();
    /// <summary>
    /// Instances created by LoadLevel and destroyed by UnloadLevel.
    /// </summary>
    private readonly List<GameObject> _levelObjects = new List<GameObject>();
    /// <summary>
    /// Written by the console reader thread and drained in Update on the main thread; a concurrent
    /// queue because two threads touch it.
    /// </summary>
    private readonly ConcurrentQueue<string> _consoleInput = new ConcurrentQueue<string>();

    private AssetBundle _levelBundle;
    private Coroutine _loading;
    /// <summary>
    /// Makes CreateServerSingletons run only once, even though both Awake and Host call it.
    /// </summary>
    private bool _serverSingletonsCreated;
    /// <summary>
    /// Quit sets _shuttingDown and _quitTime together. Update starts Shutdown once Time.time
    /// reaches _quitTime.
    /// </summary>
    private bool _shuttingDown;
    private float _quitTime;
    private string _currentServer;
    /// <summary>
    /// Set by the ClientLoadLevel RPC. LoadClient keeps waiting while it is null.
    /// </summary>
    private string _serverMap;
    /// <summary>
    /// Filled by the DisconnectReason RPC shortly before the server closes the connection, then
    /// shown and cleared when the disconnect arrives.
    /// </summary>
    private string _disconnectReason;
    /// <summary>
    /// Non-null only while registered with the master server. It gates the heartbeat loop, game
    /// updates, player joins and disconnect notices.
    /// </summary>
    private Guid? _masterGameId;
    private ServerPersistentVariables _persistentVariables;
    /// <summary>
    /// Kept in a field so the callback object stays referenced for the lifetime of the manager.
    /// </summary>
    private Callback<ValidateAuthTicketResponse_t> _validateAuthTicket;

    public static int GetSceneTime()
    {
        // Whole ticks since startup plus the offset. At Time.time 12.37 this is (int)247.4 = 247
        // plus _sceneTimeOffset.
        return (int)(Time.time * TicksPerSecond) + _sceneTimeOffset;
    }

    public static void ResetSceneTime(int time)
    {
        // Picks the offset so GetSceneTime returns the given time right now. At Time.time 10 (200
        // ticks) with time 5000, the offset is 4800, and one second later GetSceneTime returns
        // 5020.
        _sceneTimeOffset = time - (int)(Time.time * TicksPerSecond);
    }

    public override void Awake()
    {
        base.Awake();
        // Headless only when Unity runs in batch mode and a -nographics argument is also present,
        // matched case-insensitively.
        HeadlessBuild = Application.isBatchMode && Array.Exists(Environment.GetCommandLineArgs(), a => string.Equals(a, "-nographics", StringComparison.OrdinalIgnoreCase));
        LocalIdentifier = SteamUser.GetSteamID();
        CurrentPlayerInput = Rewired.ReInput.players.GetPlayer(0);
        LoadingText = string.Empty;
        // The manager's own view takes id 1 and is the first entry in _sceneViews.
        _sceneViews.Add(AddView(gameObject, GameManagerViewId));

        Create<ClassInstancePool>().EagerAllocate();
        // Setup callbacks like this run only when Create finds no Resources prefab named after the
        // type.
        Create<NetworkObjectPool>(0, p => p.NetworkPrefabObjects = new List<NetworkView>());
        Create<NetworkCullManager>();
        Create<HNetworkManager>(HNetworkManagerViewId);
        Create<LoadBalancer>();
        Create<LoadBalancerGuaranteed>();
        Create<GenericPool>(0, p => p.PooledPrefabs = new List<GameObject>());
        Create<GameObjectPool>();
        Create<DisabledTransformStore>();
        Create<EntityTracker>();
        Create<InstantDebug>();
        Create<DumpFPS>();
        Create<ConsoleManager>(ConsoleManagerViewId);
        Create<GlobalItemManager>(GlobalItemManagerViewId);
        Create<LootCalculator>();
        Create<TimeManager>(TimeManagerViewId, t => t.OnTimeParametersUpdated = new UnityEngine.Events.UnityEvent());
        Create<AlertManager>(AlertManagerViewId);
        Create<ConstructionAttachmentManager>();
        Create<MachineNetworkManager>();
        // When built without a prefab, ConstructionManager gets a child anchor object with a
        // BoxCollider, a unit-bounds mesh for NoBuildCube and a separate visualisation object.
        ConstructionManager construction = Create<ConstructionManager>(ConstructionManagerViewId, c =>
        {
            GameObject anchor = new GameObject("MagicalAnchorRaycastCollider");
            anchor.transform.parent = c.transform;
            c.MagicalAnchorRaycastCollider = anchor.AddComponent<BoxCollider>();
            c.NoBuildCube = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
            c.OwnershipCellVisualisation = new GameObject("OwnershipCellVisualisation").AddComponent<OwnershipCellVisualisation>();
        });
        // Copies collider references from the ConstructionManager created just above, so this call
        // must stay after it.
        Create<AttachmentProximityManager>(0, a =>
        {
            a.MagicalAnchorRaycastCollider = construction.MagicalAnchorRaycastCollider;
            a.MagicalAnchorRaycastColliderTransform = construction.MagicalAnchorRaycastColliderTransform;
        });
        Create<RuntimeAssetManager>();
        Create<NavmeshManager>();
        gameObject.AddComponent<ModManagerServer>();

        // Headless builds create the server managers right away. Otherwise they are created on the
        // first Host call.
        if (HeadlessBuild)
        {
            CreateServerSingletons();
        }
        else
        {
            Create<OptionsManager>();
            Create<UIFocusManager>();
            Create<AlertPanelManager>();
            Create<InteractPopupOverlay>();
            Create<ItemTooltip>();
            Create<Hotbar>();
            Create<StatBarManager>();
            Create<InventoryWindow>();
            Create<CampfireWindow>();
            Create<SignWindow>();
            Create<GenericFuelMachineWindow>();
            Create<RaidDrillWindow>();
            Create<CrafterWindow>();
            Create<OwnershipStakeWindow>();
            Create<RemoteStorageWindow>();
            Create<RoachWindow>();
            Create<EquipmentContextHUD>();
            Create<ThrowChargeIndicator>();
            Create<ConstructionBrowserComplexityDisplay>();
            Create<ConstructionVisibilityIndicator>();
            Create<ConstructionPrefabAnchorpointVisualiser>();
            Create<AudioClipResourceLoader>();
            Create<AudioClipManager>();
            Create<AmbientEffectManager>();
            // Without a prefab, the first-person manager gets a child "FirstPersonArms" object
            // with an Animator.
            Create<FirstPersonManager>(0, f => new GameObject("FirstPersonArms").AddComponent<Animator>().transform.parent = f.transform);
            // Without a prefab, the camera manager gets a world camera with eye adaptation on its
            // own object, plus a child weapon camera with the colour effect.
            Create<CameraManager>(0, c =>
            {
                c.WorldCamera = c.gameObject.AddComponent<Camera>();
                c.gameObject.AddComponent<DeluxeEyeAdaptation>();
                GameObject weapon = new GameObject("WeaponCamera");
                weapon.transform.parent = c.transform;
                c.WeaponCamera = weapon.AddComponent<Camera>();
                weapon.AddComponent<AmplifyColorEffect>();
            });
            Create<SkyboxManager>();
            Create<Non3DSoundManager>();
            gameObject.AddComponent<ModManagerClient>();
            gameObject.AddComponent<ChatManagerClient>().OnChange = new UnityEngine.Events.UnityEvent();
            EffectManager effects = gameObject.AddComponent<EffectManager>();
            // Both impact arrays reference the same components, taken from a single instance of
            // the MaterialImpacts resource.
            effects.MaterialImpacts = effects.MaterialImpactsLarge = Instantiate(Resources.Load<GameObject>("MaterialImpacts")).GetComponents<OneShotParticleEffect>();
            gameObject.AddComponent<PlayerSpawnManagerClient>();
            gameObject.AddComponent<VehicleOwnershipManagerClient>();
            // The three sub-windows are separate singletons, made children of the character window
            // after creation.
            CharacterWindow character = Create<CharacterWindow>();
            character.CharacterSlots = Create<CharacterSlotsWindow>();
            character.CharacterStats = Create<CharacterStatsWindow>();
            character.CharacterOptions = Create<CharacterOptionsWindow>();
            character.CharacterSlots.transform.SetParent(character.transform);
            character.CharacterStats.transform.SetParent(character.transform);
            character.CharacterOptions.transform.SetParent(character.transform);
            Create<ChatWindow>();
            Create<Emotes.EmoteBrowserWindow>();
            Create<Crosshair>();
            Create<RespawnTimer>();
        }
    }

    /// <summary>
    /// Adds the server-only managers and the Steam auth callback; returns at once on any repeat
    /// call.
    /// </summary>
    private void CreateServerSingletons()
    {
        if (_serverSingletonsCreated)
        {
            return;
        }
        _serverSingletonsCreated = true;
        _validateAuthTicket = Callback<ValidateAuthTicketResponse_t>.CreateGameServer(OnValidateAuthTicket);
        // Shutdown saves these variables only when this load has happened, which it checks through
        // a null test.
        _persistentVariables = ServerPersistentVariables.Load();
        gameObject.AddComponent<ChatManagerServer>();
        gameObject.AddComponent<EffectManagerServer>();
        gameObject.AddComponent<PlayerSpawnManager>();
        gameObject.AddComponent<VehicleOwnershipManager>();
        Create<GameSerializer>();
        Create<BanManager>();
        Create<AFKManager>();
        Create<PlayerActivityGrid>();
    }

    /// <summary>
    /// Prefers a Resources prefab named after the type. If one exists, it is instantiated and
    /// renamed, gets a view if viewId is above 0, and its T component is returned; setup is never
    /// called on this path. Otherwise a new object is created inactive, the view is added, then the
    /// component, and setup runs before activation. Unity delays the component's Awake until
    /// activation, so the fields setup fills are already set when Awake runs.
    /// </summary>
    private T Create<T>(int viewId = 0, Action<T> setup = null) where T : Component
    {
        GameObject prefab = Resources.Load<GameObject>(typeof(T).Name);
        T component;
        if (prefab != null)
        {
            GameObject instance = (GameObject)Instantiate(prefab);
            instance.name = typeof(T).Name;
            component = instance.GetComponent<T>();
            if (viewId > 0)
            {
                _sceneViews.Add(AddView(instance, viewId));
            }
            return component;
        }
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        if (viewId > 0)
        {
            _sceneViews.Add(AddView(go, viewId));
        }
        component = go.AddComponent<T>();
        if (setup != null)
        {
            setup(component);
        }
        go.SetActive(true);
        return component;
    }

    private static NetworkView AddView(GameObject go, int viewId)
    {
        // Reuses a NetworkView already on the object, for example one that came with a prefab,
        // instead of adding a second one.
        NetworkView view = go.GetComponent<NetworkView>() ?? go.AddComponent<NetworkView>();
        view._manualViewID = viewId;
        // Both the id and its owner are tied to the server player, so every peer builds the same
        // view id.
        view.SetViewID(new NetworkViewID(viewId, NetworkPlayer.server), NetworkPlayer.server);
        return view;
    }

    /// <summary>
    /// Sets the state to Ready and, on headless builds, pushes the config to Steam. It then runs
    /// autoexec.cfg from the configuration path if the file exists, followed by any -exec commands,
    /// and finally starts the console reader on headless builds.
    /// </summary>
    private IEnumerator Start()
    {
        SetState(EGameState.Ready);
        if (HeadlessBuild)
        {
            InvalidateServerConfig();
        }
        // Waiting one frame means every object created during Awake has had its Start called
        // before any config command runs.
        yield return null;
        string autoexec = GameManagerUtilities.GetConfigurationPath() + "autoexec.cfg";
        if (File.Exists(autoexec))
        {
            GameManagerUtilities.ExecuteFile(autoexec);
        }
        string[] args = Environment.GetCommandLineArgs();
        // Stops one short of the end because each -exec needs the argument after it. "-exec
        // a;b;;c" runs a, b and c, and empty entries are dropped.
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (string.Equals(args[i], "-exec", StringComparison.OrdinalIgnoreCase))
            {
                foreach (string command in args[i + 1].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Singleton<ConsoleManager>.Instance.ExecuteCommand(command);
                }
            }
        }
        if (HeadlessBuild)
        {
            Thread reader = new Thread(ReadConsoleInput);
            // A background thread, so a ReadLine blocked waiting for input does not keep the
            // process alive at quit.
            reader.IsBackground = true;
            reader.Start();
        }
    }

    private void ReadConsoleInput()
    {
        string line;
        // ReadLine returns null when standard input closes, which ends this loop and the thread.
        while ((line = Console.ReadLine()) != null)
        {
            _consoleInput.Enqueue(line);
        }
    }

    private void Update()
    {
        string line;
        // Commands typed on the console run here, on the main thread, in the order they were read.
        while (_consoleInput.TryDequeue(out line))
        {
            Singleton<ConsoleManager>.Instance.ExecuteCommand(line);
        }
        // While the client waits to be spawned, it becomes ClientReady on the first frame the
        // local player's localData holds a GameObject, and that object becomes FocusedPlayer.
        if (GameState == EGameState.ClientPending && Network.isClient)
        {
            GameObject localPlayer = Network.player.localData as GameObject;
            if (localPlayer != null)
            {
                FocusedPlayer = localPlayer;
                SetState(EGameState.ClientReady);
            }
        }
        if (_shuttingDown && Time.time >= _quitTime)
        {
            // The flag is cleared before Shutdown starts, so Shutdown is started only once.
            _shuttingDown = false;
            StartCoroutine(Shutdown());
        }
    }

    private IEnumerator Shutdown()
    {
        // Any save in progress is cancelled before the persistent variables are written. Quitting
        // waits until the master server game has been closed.
        if (_persistentVariables != null)
        {
            Singleton<GameSerializer>.Instance.CancelCurrentSave();
            _persistentVariables.Save();
        }
        yield return StartCoroutine(CloseMasterGame());
        Debug.Log("Quitting");
        Application.Quit();
    }

    /// <summary>
    /// Always assigns the state and raises the event, with no check for a valid transition.
    /// </summary>
    private void SetState(EGameState newState)
    {
        EGameState oldState = GameState;
        GameState = newState;
        Debug.Log(string.Format("Game state {0} -> {1}", oldState, newState));
        if (OnGameStateChange != null)
        {
            OnGameStateChange(oldState, newState);
        }
    }

    #region Lifecycle

    public void Host(int port, string loadGame, string map)
    {
        // Hosting is only allowed from Ready, which Start sets and ResetGame restores.
        if (GameState != EGameState.Ready)
        {
            Debug.LogError("Cannot host from game state " + GameState);
            return;
        }
        CreateServerSingletons();
        ServerConfig.Port = port;
        ServerConfig.Map = map;
        // The coroutine handle is kept so ResetGame can stop a host that is still loading.
        _loading = StartCoroutine(HostServer(loadGame));
    }

    private IEnumerator HostServer(string loadGame)
    {
        NetworkConnectionError error = Network.InitializeServer(ServerConfig.MaxPlayers, ServerConfig.Port);
        // On failure the state stays Ready, so Host can be called again.
        if (error != NetworkConnectionError.NoError)
        {
            Debug.LogError("Failed to start server: " + error);
            yield break;
        }
        Debug.Log(string.Format("Server started on port {0}, map {1}", ServerConfig.Port, ServerConfig.Map));
        // The host records its own address on the loopback interface.
        _currentServer = "127.0.0.1:" + ServerConfig.Port;
        GameServer.Init(0, (ushort)ServerConfig.Port, (ushort)ServerConfig.MasterServerPort, EServerMode.eServerModeAuthenticationAndSecure, Version.ToString());
        InvalidateServerConfig();
        // Registers every fixed-id view, from Awake and from Create, with the network manager
        // under owner 0.
        foreach (NetworkView view in _sceneViews)
        {
            Singleton<HNetworkManager>.Instance.SetupManualView(view, 0);
        }
        ModManagerServer.Instance.Initialize();
        // Mods finish loading before the object pools are set up and before the level loads.
        yield return StartCoroutine(ModManagerServer.Instance.LoadQueuedMods());
        Singleton<NetworkObjectPool>.Instance.InitializePools(true);
        Singleton<ConstructionAttachmentManager>.Instance.Initialize();
        yield return StartCoroutine(LoadLevel(ModUtilities.GetMapPath(ServerConfig.Map), ServerConfig.Map));
        // The state becomes Hosting only after the level has loaded. The heartbeat loop in
        // RegisterWithMasterServer keeps running only while this state holds.
        SetState(EGameState.Hosting);
        SteamGameServer.SetAdvertiseServerActive(true);
        StartCoroutine(RegisterWithMasterServer());
        // A null or empty loadGame starts a fresh world without loading a save.
        if (!string.IsNullOrEmpty(loadGame))
        {
            LoadServer(loadGame);
        }
    }

    public void LoadServer(string name)
    {
        Singleton<GameSerializer>.Instance.LoadServer(name);
    }

    public void Connect(string host, int port)
    {
        if (GameState != EGameState.Ready)
        {
            Debug.LogError("Cannot connect from game state " + GameState);
            return;
        }
        SetState(EGameState.Connecting);
        _currentServer = host + ":" + port;
        _disconnectReason = null;
        // Uses the saved name, or the Steam persona name if none was saved.
        string playerName = PlayerPrefs.GetString("PlayerName", SteamFriends.GetPersonaName());
        Debug.Log("Connecting to " + _currentServer);
        // The ticket is written into a 1024-byte buffer, which is then trimmed to the size Steam
        // reports.
        byte[] ticket = new byte[1024];
        uint ticketSize;
        SteamUser.GetAuthSessionTicket(ticket, ticket.Length, out ticketSize);
        Array.Resize(ref ticket, (int)ticketSize);
        // The login data goes in this order: Steam ID, name, version, ticket.
        // uLink_OnPlayerConnected reads it back in the same order. A synchronous failure returns
        // straight to Ready.
        NetworkConnectionError error = Network.Connect(host, port, LocalIdentifier.m_SteamID, playerName, Version.ToString(), ticket);
        if (error != NetworkConnectionError.NoError)
        {
            Debug.LogError("Failed to connect: " + error);
            ResetGame();
        }
    }

    public void CancelConnect()
    {
        // If the connection was already established, the reset is left to
        // uLink_OnDisconnectedFromServer; otherwise the pending attempt is reset here.
        bool connected = Network.isClient;
        Network.Disconnect();
        if (!connected)
        {
            ResetGame();
        }
    }

    public void Disconnect()
    {
        // While any connection exists, the reset happens in the disconnect callback; with nothing
        // connected, the game resets straight away.
        if (Network.status != uLink.NetworkStatus.Disconnected)
        {
            Network.Disconnect();
        }
        else
        {
            ResetGame();
        }
    }

    public string GetCurrentServer()
    {
        return _currentServer;
    }

    public void Quit(int delay)
    {
        // The delay is in seconds; 0 quits on the next Update. A later call replaces the pending
        // quit time.
        _shuttingDown = true;
        _quitTime = Time.time + delay;
        Debug.Log(delay > 0 ? string.Format("Quitting in {0} seconds", delay) : "Quit requested");
    }

    public void CancelQuit()
    {
        if (_shuttingDown)
        {
            Debug.Log("Quit cancelled");
        }
        _shuttingDown = false;
    }

    public bool IsShuttingDown()
    {
        return _shuttingDown;
    }

    /// <summary>
    /// Raises OnLevelLoadStart, then loads the level. An existing file or directory at path is
    /// opened as an asset bundle, and every GameObject asset in it is instantiated. Otherwise a
    /// Resources prefab with the level name is used, and if there is none the game continues with
    /// an empty level. OnLevelLoadFinish is raised in every case.
    /// </summary>
    public IEnumerator LoadLevel(string path, string name)
    {
        if (OnLevelLoadStart != null)
        {
            OnLevelLoadStart();
        }
        LoadingText = "Loading " + name;
        Debug.Log("Loading level " + name);
        if (File.Exists(path) || Directory.Exists(path))
        {
            _levelBundle = AssetBundle.LoadFromFile(path);
            if (_levelBundle != null)
            {
                foreach (GameObject root in _levelBundle.LoadAllAssets<GameObject>())
                {
                    _levelObjects.Add((GameObject)Instantiate(root));
                }
            }
        }
        else
        {
            GameObject level = Resources.Load<GameObject>(name);
            if (level != null)
            {
                _levelObjects.Add((GameObject)Instantiate(level));
            }
            else
            {
                Debug.LogWarning(string.Format("Level {0} not found at {1} or in Resources, continuing with an empty level", name, path));
            }
        }
        // Waits one frame after creating the level objects before loading the navmesh and creating
        // UI.
        yield return null;
        // Only a server with a level root loads the navmesh. The construction browser is created
        // once, and only on builds that have graphics.
        if (Network.isServer && Singleton<RuntimeAssetManager>.Instance.LevelRoot != null)
        {
            Singleton<RuntimeAssetManager>.Instance.LoadNavmesh();
        }
        if (!HeadlessBuild && !ConstructionBrowserWindow.HasInstance())
        {
            Create<ConstructionBrowserWindow>();
        }
        if (OnLevelLoadFinish != null)
        {
            OnLevelLoadFinish();
        }
    }

    public void UnloadLevel()
    {
        foreach (GameObject levelObject in _levelObjects)
        {
            if (levelObject != null)
            {
                // Deactivated first because Destroy takes effect at the end of the frame; this
                // stops the level objects at once.
                levelObject.SetActive(false);
                Destroy(levelObject);
            }
        }
        _levelObjects.Clear();
        if (_levelBundle != null)
        {
            // Passing true also unloads the assets that were loaded from the bundle.
            _levelBundle.Unload(true);
            _levelBundle = null;
        }
    }

    public void ChangeLevel(string level)
    {
        // A hosting server restarts completely. ResetGame returns to Ready, which Host requires,
        // and passing null for loadGame means no save is reloaded.
        if (GameState == EGameState.Hosting)
        {
            Network.Disconnect();
            ResetGame();
            Host(ServerConfig.Port, null, level);
            return;
        }
        // When not hosting, only the local level is swapped and the network session is kept.
        ServerConfig.Map = level;
        UnloadLevel();
        StartCoroutine(LoadLevel(ModUtilities.GetMapPath(level), level));
    }

    /// <summary>
    /// Stops any load still in progress and raises OnGameReset while networked objects still exist.
    /// It then destroys network objects and pools, clears the windows and load balancers, closes
    /// the master game, shuts down the Steam game server and unloads the level. Identities and
    /// admins are kept, but sessions and connection details are cleared, and the state ends as
    /// Ready.
    /// </summary>
    private void ResetGame()
    {
        if (_loading != null)
        {
            StopCoroutine(_loading);
            _loading = null;
        }
        if (OnGameReset != null)
        {
            OnGameReset();
        }
        Singleton<HNetworkManager>.Instance.DestroyAll();
        Singleton<HNetworkManager>.Instance.Reset();
        Singleton<NetworkObjectPool>.Instance.DestroyAllPools();
        SimpleWindowManager.OnReset();
        Singleton<LoadBalancer>.Instance.Clear();
        Singleton<LoadBalancerGuaranteed>.Instance.Clear();
        // CloseMasterGame clears _masterGameId before its first yield, so the heartbeat loop stops
        // even though the close request finishes later.
        StartCoroutine(CloseMasterGame());
        GameServer.Shutdown();
        UnloadLevel();
        foreach (PlayerIdentity identity in _identities.Values)
        {
            identity.ConnectedSession = null;
        }
        _sessions.Clear();
        FocusedPlayer = null;
        _serverMap = null;
        _currentServer = null;
        LoadingText = string.Empty;
        LoadingProgress = 0f;
        SetState(EGameState.Ready);
    }

    #endregion

    #region Client

    private void uLink_OnConnectedToServer()
    {
        // Goes through EACInit straight into ClientPending, so both transitions are raised back to
        // back.
        SetState(EGameState.EACInit);
        SetState(EGameState.ClientPending);
        foreach (NetworkView view in _sceneViews)
        {
            // Registers each fixed scene view on the client under its existing view id.
            Singleton<HNetworkManager>.Instance.SetupManualViewClient(view, view.viewID);
        }
        ModManagerClient.Instance.StartWaitForSync();
        _loading = StartCoroutine(LoadClient());
    }

    /// <summary>
    /// Waits until the mods have synced and the server has sent the map name, showing mod progress
    /// meanwhile. After 300 seconds it disconnects and reports a mod failure. It then sets up
    /// client pools, loads the map and tells the server the level has loaded.
    /// </summary>
    private IEnumerator LoadClient()
    {
        float start = Time.time;
        while (ModManagerClient.Instance.IsLoading() || _serverMap == null)
        {
            LoadingText = ModManagerClient.Instance.GetLoadProgressString();
            LoadingProgress = ModManagerClient.Instance.GetTotalLoadProgress();
            if (Time.time - start > 300f)
            {
                Debug.LogError("Timed out waiting for the server's mods");
                CancelConnect();
                if (Singleton<PromptPanel>.HasInstance())
                {
                    Singleton<PromptPanel>.Instance.ModsFailed();
                }
                yield break;
            }
            yield return null;
        }
        Singleton<NetworkObjectPool>.Instance.InitializePools(false);
        Singleton<ConstructionAttachmentManager>.Instance.Initialize();
        yield return StartCoroutine(LoadLevel(ModUtilities.GetMapPath(_serverMap), _serverMap));
        LoadingText = "Loading Structures";
        // The server answers this in ClientLevelLoaded, which starts the structure sync and the
        // spawn.
        RPC("ClientLevelLoaded", RPCMode.Server);
    }

    [uLink.RPC]
    private void ClientLoadLevel(string map)
    {
        // Sent by the server from uLink_OnPlayerConnected and read by LoadClient.
        _serverMap = map;
    }

    [uLink.RPC]
    private void DisconnectReason(string reason)
    {
        _disconnectReason = reason;
    }

    private void uLink_OnFailedToConnect(NetworkConnectionError error)
    {
        Debug.LogError("Failed to connect: " + error);
        ResetGame();
    }

    private void uLink_OnDisconnectedFromServer(NetworkDisconnection mode)
    {
        // A stored reason is shown once and cleared; without one, the uLink disconnection mode is
        // logged instead.
        if (!string.IsNullOrEmpty(_disconnectReason))
        {
            Debug.Log("Disconnected: " + _disconnectReason);
            if (Singleton<PromptPanel>.HasInstance())
            {
                Singleton<PromptPanel>.Instance.KickedFromServer(_disconnectReason);
            }
            _disconnectReason = null;
        }
        else
        {
            Debug.Log("Disconnected: " + mode);
        }
        ResetGame();
    }

    /// <summary>
    /// Reply to GetServerStatus, which only admins can request.
    /// </summary>
    [uLink.RPC]
    private void ServerStatusClient(BitStream stream)
    {
        GameManagerUtilities.ReadServerstatusStream(stream);
    }

    public void KillPlayerClient()
    {
        RPC("KillPlayerServer", RPCMode.Server);
    }

    public void ChangeNameClient(string name)
    {
        PlayerPrefs.SetString("PlayerName", name);
        RPC("ChangeNameServer", RPCMode.Server, name);
    }

    public void RefreshAIClient()
    {
        foreach (NetworkEntityManagerPlayerProxyAI proxy in FindObjectsOfType<NetworkEntityManagerPlayerProxyAI>())
        {
            // Asks the server again through every AI proxy found in the scene.
            proxy.RPC("RQ", RPCMode.Server);
        }
    }

    #endregion

    #region Server

    private void uLink_OnPlayerConnected(NetworkPlayer player)
    {
        ulong steamId;
        string playerName;
        string version;
        byte[] ticket;
        // Any exception while reading the login data refuses the player, so a client sending too
        // little or badly formed data gets no session.
        try
        {
            BitStream loginData = player.loginData;
            steamId = loginData.ReadUInt64();
            playerName = loginData.ReadString();
            version = loginData.ReadString();
            ticket = loginData.ReadBytes();
        }
        catch (Exception)
        {
            StartCoroutine(DisconnectPlayerSync(player, "Invalid login data"));
            return;
        }
        CSteamID id = new CSteamID(steamId);
        string reason = null;
        // Checks run in this order and the first failure wins: version, ban, player limit,
        // duplicate Steam ID, then Steam authentication. BeginAuthSession is only called when all
        // earlier checks pass.
        if (version != Version.ToString())
        {
            reason = string.Format("Version mismatch: server {0}, client {1}", Version, version);
        }
        else if (Singleton<BanManager>.Instance.IsBanned(steamId))
        {
            reason = "Banned from server";
        }
        else if (_sessions.Count >= ServerConfig.MaxPlayers)
        {
            reason = "Server full";
        }
        else if (GetNetworkPlayerBySteamId(id) != null)
        {
            reason = "Already connected";
        }
        else if (SteamGameServer.BeginAuthSession(ticket, ticket.Length, id) != EBeginAuthSessionResult.k_EBeginAuthSessionResultOK)
        {
            reason = "Steam authentication failed";
        }
        if (reason != null)
        {
            Debug.Log(string.Format("Refused {0} ({1}): {2}", playerName, steamId, reason));
            StartCoroutine(DisconnectPlayerSync(player, reason));
            return;
        }

        PlayerIdentity identity;
        // A returning Steam ID reuses its stored identity, so saved state from earlier visits
        // carries over. Only the name is refreshed.
        if (!_identities.TryGetValue(id, out identity))
        {
            identity = new PlayerIdentity { SteamId = id };
            _identities[id] = identity;
        }
        identity.Name = playerName;
        PlayerSession session = new PlayerSession
        {
            SteamId = id,
            Name = playerName,
            Player = player,
            Identity = identity,
            IsAdmin = _admins.Contains(id),
            ConnectionTime = Time.time
        };
        identity.ConnectedSession = session;
        _sessions[player] = session;
        // Reports the player to Steam with a score of 0.
        SteamGameServer.BUpdateUserData(id, playerName, 0);
        Debug.Log(string.Format("Player {0} ({1}) connected from {2}", playerName, steamId, player.externalIP));

        // Sends the map the client must load; the client waits for this and for the mod sync
        // before loading.
        RPC("ClientLoadLevel", player, ServerConfig.Map);
        ModManagerServer.Instance.SyncDependencies(player);
    }

    [uLink.RPC]
    private void ClientLevelLoaded(NetworkMessageInfo info)
    {
        // Senders without a session, such as refused players, are ignored.
        PlayerSession session = GetSession(info.sender);
        if (session == null)
        {
            return;
        }
        Singleton<HNetworkManager>.Instance.InitPlayer(session.Player);
        StartCoroutine(Singleton<ConstructionManager>.Instance.InitClientStructures(session));
        StartCoroutine(SpawnWhenLoaded(session));
    }

    private IEnumerator SpawnWhenLoaded(PlayerSession session)
    {
        // Polls IsLoaded each frame. It gives up if the player disconnects or the session is
        // replaced by a newer one for the same connection.
        while (!session.IsLoaded)
        {
            if (!session.Player.isConnected || GetSession(session.Player) != session)
            {
                yield break;
            }
            yield return null;
        }
        SpawnPlayer(session);
    }

    private void SpawnPlayer(PlayerSession session)
    {
        PlayerIdentity identity = session.Identity;
        SleeperCrate.OnPlayerSpawn(identity);

        BitStream playerStream = null;
        bool wasDead = false;
        Vector3 position = Vector3.zero;
        Quaternion rotation = Quaternion.identity;
        bool hasPosition = false;
        // The saved state stream starts with a dead flag; the position follows only when the
        // player was alive, and the rotation always comes last. A player saved dead therefore
        // keeps the rotation but gets a respawn point.
        if (identity.PlayerStateByes != null)
        {
            playerStream = new BitStream(identity.PlayerStateByes, false);
            wasDead = playerStream.ReadBoolean();
            if (!wasDead)
            {
                position = playerStream.ReadVector3();
                hasPosition = true;
            }
            rotation = playerStream.ReadQuaternion();
        }
        // With no saved position, the respawn point is used, and the origin if there is no respawn
        // point.
        if (!hasPosition)
        {
            ISpawnPoint spawnPoint = Singleton<PlayerSpawnManager>.Instance.GetRespawnPoint(identity);
            if (spawnPoint != null)
            {
                position = spawnPoint.GetSpawnPosition();
            }
        }

        // The entity is owned by the player's connection. If it cannot be created, the player is
        // disconnected with a reason.
        GameObject playerEntity = Singleton<HNetworkManager>.Instance.NetInstantiate(session.Player, PlayerPrefab, position, rotation, GetSceneTime());
        if (playerEntity == null)
        {
            Debug.LogError("Failed to spawn player prefab " + PlayerPrefab);
            StartCoroutine(DisconnectPlayerSync(session.Player, "Failed to spawn player"));
            return;
        }
        session.WorldPlayerEntity = playerEntity;
        // Links the connection to its entity through uLink local data.
        session.Player.SetLocalData(playerEntity);
        GameManagerUtilities.SyncPlayerEntity(playerStream, playerEntity, position, rotation, identity, GetSceneTime(), wasDead);
        FPSInputControllerServer viewAngle = playerEntity.GetComponent<FPSInputControllerServer>();
        if (viewAngle != null)
        {
            viewAngle.ResetViewAngleServer(rotation);
        }
        Debug.Log(string.Format("Spawned {0} at {1}", session.Name, position));
        if (OnPlayerSpawned != null)
        {
            OnPlayerSpawned(session);
        }
        Singleton<ChatManagerServer>.Instance.AppendConnectionNoticeAll(session.Name);
        // Master server join checks run only while the server is registered there; they can kick
        // the player or make them admin.
        if (_masterGameId != null)
        {
            StartCoroutine(JoinMasterServer(session));
        }
    }

    private void uLink_OnPlayerDisconnected(NetworkPlayer player)
    {
        // Players refused during login never got a session, so their disconnects are ignored here.
        PlayerSession session = GetSession(player);
        if (session == null)
        {
            return;
        }
        Debug.Log(string.Format("Player {0} ({1}) disconnected", session.Name, session.SteamId));
        PlayerIdentity identity = session.Identity;
        GameObject playerEntity = session.WorldPlayerEntity;
        bool leaveSleeper = false;
        Vector3 position = Vector3.zero;
        Quaternion rotation = Quaternion.identity;
        // The state is written to the identity and position, rotation and alive status are
        // captured before the player's objects are destroyed. A sleeper is left only when the
        // entity has stats and is not dead.
        if (playerEntity != null)
        {
            identity.WriteFromEntity();
            PlayerStatManager stats = playerEntity.GetComponent<PlayerStatManager>();
            leaveSleeper = stats != null && !stats.Dead;
            position = playerEntity.transform.position;
            rotation = playerEntity.transform.rotation;
        }
        // Handlers see the session while its entity still exists.
        if (OnPlayerDisconnected != null)
        {
            OnPlayerDisconnected(session);
        }
        Singleton<HNetworkManager>.Instance.BeginDestroyPlayerObjects(player);
        Singleton<HNetworkManager>.Instance.FinalDestroyPlayerObjects(player);
        _sessions.Remove(player);
        SteamGameServer.SendUserDisconnect(session.SteamId);
        SteamGameServer.EndAuthSession(session.SteamId);
        identity.ConnectedSession = null;
        session.WorldPlayerEntity = null;
        // Only players whose load finished get a disconnection notice in chat.
        if (session.IsLoaded)
        {
            Singleton<ChatManagerServer>.Instance.AppendDisconnectionNoticeAll(session.Name);
        }
        if (_masterGameId != null)
        {
            MasterServerInterface.ReqObjDisconnectedPlayer left = new MasterServerInterface.ReqObjDisconnectedPlayer { PlayerId = MasterServerPlayerId(session.SteamId), GameId = _masterGameId };
            StartCoroutine(MasterServerCall(MasterServerInterface.DisconnectedPlayer(left), left));
        }
        if (leaveSleeper)
        {
            SleeperCrate.CreateSleeper(identity, position, rotation);
        }
    }

    [uLink.RPC]
    private void GetServerStatus(NetworkMessageInfo info)
    {
        PlayerSession session = GetSession(info.sender);
        // Answered only for admin sessions.
        if (session == null || !session.IsAdmin)
        {
            return;
        }
        RPC("ServerStatusClient", info.sender, GameManagerUtilities.FillServerstatusStream());
    }

    [uLink.RPC]
    private void TeleportPlayer(string from, string to, NetworkMessageInfo info)
    {
        PlayerSession session = GetSession(info.sender);
        if (session == null || !session.IsAdmin)
        {
            return;
        }
        // Both players are looked up by name or Steam ID prefix through FindSession, and both must
        // have a spawned entity.
        PlayerSession source = FindSession(from);
        PlayerSession target = FindSession(to);
        if (source == null || target == null || source.WorldPlayerEntity == null || target.WorldPlayerEntity == null)
        {
            Debug.Log(string.Format("Teleport failed, player not found: {0} -> {1}", from, to));
            return;
        }
        NetworkEntityManagerBase entityManager = source.WorldPlayerEntity.GetComponent<NetworkEntityManagerBase>();
        // The server moves the entity now and queues a teleport event for NetEventFutureTickOffset
        // ticks ahead; with EntityTime 1000 it runs at tick 1010.
        source.WorldPlayerEntity.transform.position = target.WorldPlayerEntity.transform.position;
        entityManager.AddEvent(new NetworkEventTeleport
        {
            ExecuteLate = false,
            ExecutionTime = entityManager.EntityTime + NetEventFutureTickOffset,
            TargetPosition = target.WorldPlayerEntity.transform.position,
            TargetDirection = target.WorldPlayerEntity.transform.rotation
        }, true, -1);
        Debug.Log(string.Format("Teleported {0} to {1}", source.Name, target.Name));
    }

    [uLink.RPC]
    private void KillPlayerServer(NetworkMessageInfo info)
    {
        PlayerSession session = GetSession(info.sender);
        if (session == null || session.WorldPlayerEntity == null)
        {
            return;
        }
        // Lets a player kill their own character by setting its health to 0.
        session.WorldPlayerEntity.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health).SetValue(0f);
    }

    [uLink.RPC]
    private void ChangeNameServer(string name, NetworkMessageInfo info)
    {
        PlayerSession session = GetSession(info.sender);
        // Accepts names from 3 up to MAX_CHARACTER_NAME_LENGTH characters, inclusive. Other
        // lengths are silently ignored.
        if (session == null || name.Length < 3 || name.Length > PlayerIdentity.MAX_CHARACTER_NAME_LENGTH)
        {
            return;
        }
        Debug.Log(string.Format("{0} changed name to {1}", session.Name, name));
        session.Name = name;
        session.Identity.Name = name;
    }

    /// <summary>
    /// Returns the first session whose name matches, ignoring case, or whose Steam ID in decimal
    /// starts with the given text. An empty string matches the first session found.
    /// </summary>
    private PlayerSession FindSession(string nameOrId)
    {
        foreach (PlayerSession session in _sessions.Values)
        {
            if (string.Equals(session.Name, nameOrId, StringComparison.OrdinalIgnoreCase) || session.SteamId.ToString().StartsWith(nameOrId, StringComparison.Ordinal))
            {
                return session;
            }
        }
        return null;
    }

    /// <summary>
    /// Pushes name, map and player limit to Steam. The frame rate cap applies only to headless
    /// builds, and the master server is updated only while registered.
    /// </summary>
    public void InvalidateServerConfig()
    {
        if (HeadlessBuild)
        {
            Application.targetFrameRate = ServerConfig.TargetFPS;
        }
        SteamGameServer.SetServerName(ServerConfig.GameName);
        SteamGameServer.SetMapName(ServerConfig.Map);
        SteamGameServer.SetMaxPlayerCount(ServerConfig.MaxPlayers);
        if (_masterGameId != null)
        {
            StartCoroutine(UpdateMasterServer());
        }
    }

    #endregion

    #region Master server

    /// <summary>
    /// Creates the game on the master server, stores its id and sends the server details. It then
    /// sends a heartbeat with the player count, waits 60 seconds after each one finishes, and stops
    /// once the id is cleared or the state leaves Hosting.
    /// </summary>
    private IEnumerator RegisterWithMasterServer()
    {
        MasterServerInterface.ReqObjCreateGame create = new MasterServerInterface.ReqObjCreateGame();
        yield return StartCoroutine(MasterServerInterface.CreateGame(create));
        if (!create.Success)
        {
            Debug.LogWarning(create.Message);
            yield break;
        }
        _masterGameId = create.Result.GameId;
        yield return StartCoroutine(UpdateMasterServer());
        while (_masterGameId != null && GameState == EGameState.Hosting)
        {
            MasterServerInterface.ReqObjHeartBeat beat = new MasterServerInterface.ReqObjHeartBeat { GameId = _masterGameId.Value, PlayerCount = _sessions.Count };
            yield return StartCoroutine(MasterServerCall(MasterServerInterface.HeartBeat(beat), beat));
            yield return new WaitForSeconds(MasterServerHeartBeatInterval);
        }
    }

    private IEnumerator UpdateMasterServer()
    {
        MasterServerInterface.ReqObjUpdateGame update = new MasterServerInterface.ReqObjUpdateGame
        {
            ExistingGameId = _masterGameId,
            GameName = ServerConfig.GameName,
            Port = ServerConfig.Port,
            Map = ServerConfig.Map,
            MaxPlayers = ServerConfig.MaxPlayers,
            Mode = (int)ServerConfig.Mode,
            Tag = ServerConfig.Tag,
            HasPassword = !string.IsNullOrEmpty(ServerConfig.Password),
            Version = ((Version.Major * 100 + Version.Minor) * 100 + Version.Build) * 100 + Version.Revision
        };
        // Returns the enumerator without starting it; callers start it as a coroutine.
        return MasterServerCall(MasterServerInterface.UpdateGame(update), update);
    }

    private IEnumerator JoinMasterServer(PlayerSession session)
    {
        MasterServerInterface.ReqObjJoinPlayer join = new MasterServerInterface.ReqObjJoinPlayer { PlayerId = MasterServerPlayerId(session.SteamId), GameId = _masterGameId.Value, Response = string.Empty };
        yield return StartCoroutine(MasterServerInterface.JoinPlayer(join));
        // A failed call only logs. A player reported invalid is kicked with the master server's
        // message. Admin status granted here is set on the session only and is not added to
        // _admins.
        if (!join.Success)
        {
            Debug.LogWarning(join.Message);
        }
        else if (!join.ValidPlayer)
        {
            KickPlayer(session, join.InvalidMessage);
        }
        else if (join.IsAdmin)
        {
            session.IsAdmin = true;
        }
    }

    private IEnumerator CloseMasterGame()
    {
        if (_masterGameId == null)
        {
            yield break;
        }
        MasterServerInterface.ReqObjCloseGame close = new MasterServerInterface.ReqObjCloseGame { GameId = _masterGameId };
        // The id is cleared before the request is sent, so a second call returns at once and the
        // loops gated on the id stop.
        _masterGameId = null;
        yield return StartCoroutine(MasterServerCall(MasterServerInterface.CloseGame(close), close));
    }

    private IEnumerator MasterServerCall(IEnumerator call, MasterServerInterface.ReqObjBase data)
    {
        // Runs the request to completion, then logs the request's message if it did not succeed.
        yield return StartCoroutine(call);
        if (!data.Success)
        {
            Debug.LogWarning(data.Message);
        }
    }

    private static Guid MasterServerPlayerId(CSteamID steamId)
    {
        // The first three Guid fields are zero, and the last eight bytes are the 64-bit Steam ID
        // in BitConverter's byte order.
        return new Guid(0, 0, 0, BitConverter.GetBytes(steamId.m_SteamID));
    }

    #endregion

    #region Sessions and identities

    public PlayerSession GetSession(NetworkPlayer player)
    {
        PlayerSession session;
        // Returns null for a player without a session.
        _sessions.TryGetValue(player, out session);
        return session;
    }

    public Dictionary<NetworkPlayer, PlayerSession> GetSessions()
    {
        // Returns the live dictionary, so callers see later changes and any change they make
        // alters the manager's state.
        return _sessions;
    }

    public PlayerIdentity GetIdentity(NetworkPlayer player)
    {
        PlayerSession session = GetSession(player);
        return session == null ? null : session.Identity;
    }

    public PlayerIdentity GetIdentity(ulong steamId)
    {
        PlayerIdentity identity;
        _identities.TryGetValue(new CSteamID(steamId), out identity);
        return identity;
    }

    public Dictionary<CSteamID, PlayerIdentity> GetIdentifierMap()
    {
        return _identities;
    }

    /// <summary>
    /// Linear search over connected sessions; returns null when the Steam ID is not connected.
    /// </summary>
    public NetworkPlayer? GetNetworkPlayerBySteamId(CSteamID steamId)
    {
        foreach (KeyValuePair<NetworkPlayer, PlayerSession> session in _sessions)
        {
            if (session.Value.SteamId == steamId)
            {
                return session.Key;
            }
        }
        return null;
    }

    private void OnValidateAuthTicket(ValidateAuthTicketResponse_t response)
    {
        // Steam responses for IDs with no session are dropped. Otherwise the response is recorded
        // on the session, and any result other than OK kicks the player.
        NetworkPlayer? player = GetNetworkPlayerBySteamId(response.m_SteamID);
        if (player == null)
        {
            return;
        }
        PlayerSession session = GetSession(player.Value);
        session.ValidationResponse = response.m_eAuthSessionResponse;
        if (response.m_eAuthSessionResponse != EAuthSessionResponse.k_EAuthSessionResponseOK)
        {
            KickPlayer(session, "Steam authentication failed: " + response.m_eAuthSessionResponse);
        }
    }

    public void OverwriteIdentity(CSteamID steamId, PlayerIdentity identity)
    {
        // Replaces or adds the stored identity. A session that is already connected keeps its
        // reference to the previous identity object.
        _identities[steamId] = identity;
    }

    public int GetPlayerCount()
    {
        return _sessions.Count;
    }

    public string GetDescriptionKey(GameObject entity)
    {
        // A null entity gives an empty string, and a player entity gives the session's name. Any
        // other entity gives a key built from its name without "(Clone)", so "Wolf(Clone)" becomes
        // "EntityStats/Sources/Wolf".
        if (entity == null)
        {
            return string.Empty;
        }
        foreach (PlayerSession session in _sessions.Values)
        {
            if (session.WorldPlayerEntity == entity)
            {
                return session.Name;
            }
        }
        return "EntityStats/Sources/" + entity.name.Replace("(Clone)", string.Empty).Trim();
    }

    #endregion

    #region Administration

    public IEnumerator DisconnectPlayerSync(NetworkPlayer player, string reason)
    {
        // Sends the reason first and waits half a second before closing, so the reason can reach
        // the client and be shown when the disconnect arrives.
        RPC("DisconnectReason", player, reason);
        yield return new WaitForSeconds(0.5f);
        Network.CloseConnection(player, true);
    }

    public void KickPlayer(string steamIdPrefix, string reason)
    {
        // Walks a copy of the sessions. Every session whose Steam ID starts with the prefix is
        // kicked, so a short prefix can kick several players and an empty one kicks all.
        foreach (PlayerSession session in new List<PlayerSession>(_sessions.Values))
        {
            if (session.SteamId.ToString().StartsWith(steamIdPrefix, StringComparison.Ordinal))
            {
                KickPlayer(session, reason);
            }
        }
    }

    public void KickPlayer(PlayerSession session, string reason)
    {
        Debug.Log(string.Format("Kicking {0} ({1}): {2}", session.Name, session.SteamId, reason));
        // Returns at once; the connection closes half a second later in DisconnectPlayerSync.
        StartCoroutine(DisconnectPlayerSync(session.Player, reason));
    }

    public void SetAdmin(CSteamID steamId)
    {
        // Stored for future connections, and the matching connected session, if any, is flagged
        // right away.
        _admins.Add(steamId);
        NetworkPlayer? player = GetNetworkPlayerBySteamId(steamId);
        if (player != null)
        {
            GetSession(player.Value).IsAdmin = true;
        }
    }

    public bool IsAdmin(CSteamID steamId)
    {
        // Checks only the admin set; admin status granted by the master server is not included.
        return _admins.Contains(steamId);
    }

    #endregion
}
