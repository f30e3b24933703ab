/*
 * Runs spawn configurations over cells where players are active. Awake fills the configurations
 * from a cached binary asset, Start registers with the PlayerActivityGrid and starts a
 * quarter-second polling coroutine. After Activate, one pass hands every active cell to the
 * configurations in order and spreads the work over frames. Cell activation and expiry are
 * forwarded to every configuration, and SerializeData and DeSerializeData share one field order.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class CreatureSpawnDirector : HurtMonoBehavior, IActivityConsumer
{
    [NonSerialized] 
    public SpawnConfiguration[] SpawnConfigs = new SpawnConfiguration[0];

    [NonSerialized]
    public GridManagerInt PainterGridManager = new GridManagerInt(20f, 0, 100000);


    public bool InitializeRandomData;
    [SerializeField]
    public TextAsset CachedData;

    private bool _isActive;

    // Use this for initialization
    private void Awake()
    {
        if (CachedData != null)
        {
            DeSerializeData(new HurtBitStream(CachedData.bytes));
        }
        _isActive = false;
    }

    public void Start()
    {
        // && binds tighter than ||: a server always registers, and any other peer registers only
        // when the first configuration is marked IsDebug; OnDestroy uses the same test to
        // unregister.
        if (uLink.Network.isServer || SpawnConfigs.Length > 0 && SpawnConfigs[0].IsDebug)
        {

            Singleton<PlayerActivityGrid>.Instance.Consumers.Add(this);
        }
        StartCoroutine(Processor());
    }

    public IEnumerator Processor()
    {
        var waiter = new WaitForSeconds(0.25f);
        while (true)
        {
            if (_isActive)
            {
                var activeEnumerator = Singleton<PlayerActivityGrid>.Instance.PlayerActivityCells.GetEnumerator();

                int cellIterator = 0;
                // Example: with SpawnerCellUpdatesPerFrame at 10 and 25 active cells, cells 1-10
                // run, then a frame yield, cells 11-20, another yield, then cells 21-25 and the
                // quarter-second wait.
                while (activeEnumerator.MoveNext())
                {
                    cellIterator++;
                    // An exception from one cell is logged and the pass goes on to the next cell.
                    try
                    {
                        var activeCell = activeEnumerator.Current.Value;
                        var timeOnCall = Time.time;
                        for (int i = 0; i < SpawnConfigs.Length; i++)
                        {
                            // Configurations are tried in array order; the first that returns true
                            // claims the cell and later ones are skipped for it in this pass.
                            if (SpawnConfigs[i].UpdateCell(activeCell, timeOnCall))
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Exception in spawn manager: " + ex.Message + " " + ex.StackTrace);
                    }

                    if (cellIterator >= Singleton<GameManager>.Instance.ServerConfig.SpawnerCellUpdatesPerFrame)
                    {

                        yield return null;
                        cellIterator = 0;
                    }
                }
            }

            // The flag clears after every pass, including an Activate that arrived during the
            // pass, so another pass runs only after a new Activate; IsDone reports true from here.
            _isActive = false;
            yield return waiter;
        }
    }

    public void OnCellActivated(PlayerActivityCell cell)
    {
        for (int i = 0; i < SpawnConfigs.Length; i++)
        {
            SpawnConfigs[i].ActivateCell(cell);
        }
    }


    public void OnCellExpired(PlayerActivityCell cell)
    {
        for (int i = 0; i < SpawnConfigs.Length; i++)
        {
            SpawnConfigs[i].DeActivateCell(cell);
        }
    }

    
    public void OnDrawGizmosSelected()
    {
        
    }


    public void SerializeData(HurtBitStream stream)
    {
        if (SpawnConfigs == null)
        {
            Debug.LogError("Spawn configs are null");
            return;
        }

        // spawn config count
        stream.WriteInt32(SpawnConfigs.Length);


        foreach (var config in SpawnConfigs)
        {
            
            // write the fastest spawn rate
            stream.WriteSingle(config.FastestSpawnRateSeconds);

            // write the prefab name
            if (config.Object == null)
            {
                // Throwing here leaves the configs already written in the stream, so the stream
                // can end part way.
                throw new Exception("Object null in one of the configs");
            }
            stream.WriteString(config.Object.name);

            // lets just send null spawn rate dicts
            if (config.CellSpawnRates == null)
            {
                // A null rate dictionary is written as zero pairs and so reads back as an empty
                // dictionary.
                stream.WriteInt32(0);
            }
            else
            {
                stream.WriteInt32(config.CellSpawnRates.Count);
                foreach (var kvp in config.CellSpawnRates)
                {
                    stream.WriteInt32(kvp.Key);
                    stream.WriteInt32(kvp.Value);
                }
            }
        }
    }


    public void DeSerializeData(HurtBitStream stream)
    {
        var configCount = stream.ReadInt32();
        SpawnConfigs = new SpawnConfiguration[configCount];
        var netCount = 0;
        for (int i = 0; i < configCount; i++)
        {
            var config = new SpawnConfiguration();
            SpawnConfigs[i] = config;
            config.FastestSpawnRateSeconds = stream.ReadSingle();

            // set the prefab
            var prefabName = stream.ReadString();
            var prefab = Singleton<RuntimeAssetManager>.Instance.LoadPrefab(prefabName);
            // A prefab that fails to load leaves config.Object null; the rates are still read so
            // the stream stays aligned for the next config.
            if (prefab == null)
            {
                Debug.Log("Problem finding prefab: " + prefabName);
            }
            else
            {
                config.Object = (GameObject)prefab;
            }


            var spawnCount = stream.ReadInt32();
            config.CellSpawnRates = new Dictionary<int, int>(spawnCount);
            for (int nc = 0; nc < spawnCount; nc++)
            {
                var key = stream.ReadInt32();
                var value = stream.ReadInt32();
                // A repeated key keeps its first value and is not counted; netCount totals unique
                // keys across all configurations.
                if (!config.CellSpawnRates.ContainsKey(key))
                {
                    config.CellSpawnRates[key] = value;
                    netCount++;
                }
                else
                {
                    Debug.Log("Duplicate spawn key in cache " + key);
                }
            }
        }

        Debug.Log("Loaded " + configCount + " spawner configs with a total of " + netCount + " nodes from cache.");
    }

    public void OnDestroy()
    {
        if (uLink.Network.isServer || SpawnConfigs.Length > 0 && SpawnConfigs[0].IsDebug)
        {
            Singleton<PlayerActivityGrid>.Instance.Consumers.Remove(this);
        }
    }

    /// <summary>
    /// Requests one processing pass; Processor picks it up at its next quarter-second check.
    /// </summary>
    public void Activate()
    {
        _isActive = true;
    }

    public bool IsDone()
    {
        return !_isActive;
    }

}
