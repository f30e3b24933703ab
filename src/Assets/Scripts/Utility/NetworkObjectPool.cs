/*
 * Keeps networked prefabs in lookup tables and hands out instances for the server, owner or proxy
 * role, reusing stored inactive copies where pooling is on. AddNetworkPrefab appends prefabs to
 * the list that InitializePools reads. InitializePools rebuilds every table, gives each prefab a
 * numeric id, resolves each role to a shared per-view pool config, and pre-fills the pools for the
 * side being started. ProduceInstance finds a config by id or by name, ignoring case, and pops or
 * creates an object. DestroyInstance finds the pool from the view's prefab string and either
 * stores the object again or destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State for one prefab view; all role configs that resolve to the same view share this object and
/// its stack of inactive instances.
/// </summary>
public class PooledNetworkObjectConfig
{
    public uLink.NetworkView Prefab;
    public Func<uLink.NetworkInstantiateArgs, uLink.NetworkView> Creator;
    public Action<uLink.NetworkView> Destroyer;

    public readonly Stack<uLink.NetworkView> Pool;

    public bool IsPooled;
    public int InitialPool;

    public Transform GroupContainer;

    public PooledNetworkObjectConfig()
    {
        this.Pool = new Stack<uLink.NetworkView>();
    }
}

public class NetworkObjectPool : Singleton<NetworkObjectPool>
{
    public List<uLink.NetworkView> NetworkPrefabObjects;

    /// <summary>
    /// Filled by InitializePools with ids counting from 1.
    /// </summary>
    private readonly Dictionary<ushort, NetworkInstantiateConfigInternal> _identifierLookup;
    /// <summary>
    /// Keyed by the lowercased prefab name, so name lookups ignore case.
    /// </summary>
    private readonly Dictionary<string, NetworkInstantiateConfigInternal> _configCache;

    private readonly Dictionary<uLink.NetworkView, PooledNetworkObjectConfig> _objectPools;
    /// <summary>
    /// Holds each prefab under its lowercased name and under that name plus "(clone)", so both the
    /// prefab and its instantiated copies are found.
    /// </summary>
    private readonly Dictionary<string, PooledNetworkObjectConfig> _objectPoolLookup;

    /// <summary>
    /// Caches ToLower results, keyed by the original string.
    /// </summary>
    private readonly Dictionary<string, string> _lowerCaseMap;

    /// <summary>
    /// When set before InitializePools, every pool config is built unpooled.
    /// </summary>
    public bool DisablePooling;

    private bool _initialized;

    public NetworkObjectPool()
    {
        this._configCache = new Dictionary<string, NetworkInstantiateConfigInternal>();
        this._identifierLookup = new Dictionary<ushort, NetworkInstantiateConfigInternal>();

        this._objectPools = new Dictionary<uLink.NetworkView, PooledNetworkObjectConfig>();
        this._objectPoolLookup = new Dictionary<string, PooledNetworkObjectConfig>();
        this._lowerCaseMap = new Dictionary<string, string>();
    }

    public NetworkInstantiateConfigInternal GetPrefabConfig(ushort id)
    {
        NetworkInstantiateConfigInternal config;
        if (!this._identifierLookup.TryGetValue(id, out config))
        {
            Debug.LogError("Unknown object ID specified " + id);
            return null;
        }

        return config;
    }

    /// <summary>
    /// Unlike the id overload, an unknown name returns null without logging.
    /// </summary>
    public NetworkInstantiateConfigInternal GetPrefabConfig(string prefabName)
    {
        NetworkInstantiateConfigInternal config;

        if (!this._configCache.TryGetValue(ToLower(prefabName), out config))
            return null;

        return config;
    }

    public uLink.NetworkView ProduceInstance(NetworkInstantiateConfigInternal config, ENetworkTarget target, uLink.NetworkInstantiateArgs args)
    {
        // Server picks the Server config and Owner picks the Owner config; any other target falls
        // through to Proxy.
        return CreateInstance(target == ENetworkTarget.Server ? config.Server : target == ENetworkTarget.Owner ? config.Owner : config.Proxy, args);
    }

    public uLink.NetworkView ProduceInstance(ushort id, ENetworkTarget target, uLink.NetworkInstantiateArgs args)
    {
        NetworkInstantiateConfigInternal config;
        if (!this._identifierLookup.TryGetValue(id, out config))
        {
            Debug.LogError("Unknown object ID specified " + id);
            return null;
        }

        return ProduceInstance(config, target, args);
    }

    public uLink.NetworkView ProduceInstance(string prefabName, ENetworkTarget target, uLink.NetworkInstantiateArgs args)
    {
        NetworkInstantiateConfigInternal config;
        if (!this._configCache.TryGetValue(ToLower(prefabName), out config))
        {
            Debug.LogError("Unknown object name specified " + prefabName);
            return null;
        }

        return ProduceInstance(config, target, args);
    }

    public void DestroyInstance(uLink.NetworkView view)
    {
        PooledNetworkObjectConfig config;
        // Views with no matching name skip the OnNetDestroy message and are always destroyed.
        if (!this._objectPoolLookup.TryGetValue(ToLower(view.ToPrefabString()), out config))
        {
            DestroyWithoutPool(view);
            return;
        }

        view.SendMessage("OnNetDestroy", SendMessageOptions.DontRequireReceiver);
        DestroyInstance(config, view);
    }

    public void InitializePools(bool forServer)
    {
        // Setting the flag first makes any later AddNetworkPrefab call log an error.
        this._initialized = true;
        VerifyIntegrity(); // drop the prefabs of mods unloaded since the last session

        // Every table is rebuilt from the current prefab list on each call.
        this._configCache.Clear();
        this._identifierLookup.Clear();
        this._objectPools.Clear();
        this._objectPoolLookup.Clear();
        this._lowerCaseMap.Clear();

        // The identifier is the list index plus one, e.g. the third prefab gets 3, so id 0 is
        // never assigned.
        for (ushort i = 0; i < this.NetworkPrefabObjects.Count; i++)
        {
            var entity = this.NetworkPrefabObjects[i];
            // If BuildConfig returns null, no entry is stored for that id, but the id is still
            // used up.
            BuildConfig(entity.name, entity, (ushort)(i + 1));
        }

        // A server fills only server pools, and a client fills proxy and owner pools. Owner
        // configs never request pooling themselves, so an owner pool fills only if its view is
        // shared with a pooled role.
        foreach (var configKV in this._configCache)
        {
            if (forServer)
            {
                ExpandPool(configKV.Value.Server);
            }
            else
            {
                ExpandPool(configKV.Value.Proxy);
                ExpandPool(configKV.Value.Owner);
            }
        }
    }

    public void DestroyAllPools()
    {
        // Only the stacks and their container objects are released; the lookup tables stay filled
        // until the next InitializePools.
        foreach (var pool in this._objectPools)
        {
            DestroyPool(pool.Value);
        }

        this._initialized = false;
    }

    #region Private Methods

    /// <summary>
    /// If OwnerObject or ProxyObject is unset, that role reuses the main prefab's view and so
    /// shares its pool config.
    /// </summary>
    private NetworkInstantiateConfigInternal BuildConfig(string prefabName, uLink.NetworkView prefab, ushort identifier)
    {
        NetworkInstantiateConfigInternal internalConfig;

        var config = prefab.GetComponent<NetworkInstantiateConfig>();
        prefabName = ToLower(prefabName);

        if (config == null)
        {
            Debug.LogError("This shouldn't happen...");
            return null;
        }

        internalConfig = new NetworkInstantiateConfigInternal
        {
            Server = GetPrefabPoolConfig(prefab, config.PoolServer, config.InitialPoolServer, prefabName),
            Owner = GetPrefabPoolConfig(config.OwnerObject == null ? prefab : config.OwnerObject.uLinkNetworkView(), false, 0, prefabName),
            Proxy = GetPrefabPoolConfig(config.ProxyObject == null ? prefab : config.ProxyObject.uLinkNetworkView(), config.PoolProxy, config.InitialPoolClient, prefabName),
            AddToDefaultGroup = config.AddToDefaultGroup,
            RequiresInstantSpawn = config.RequiresInstantSpawn,
            Identifier = identifier
        };

        this._identifierLookup[identifier] = internalConfig;
        // A later prefab with the same lowercased name replaces the earlier one's name entry,
        // while both id entries remain.
        this._configCache[prefabName] = internalConfig;

        return internalConfig;
    }

    /// <summary>
    /// Returns null when the view is missing or its manual view id is anything but 0 or -1, which
    /// leaves that role without a config.
    /// </summary>
    private PooledNetworkObjectConfig GetPrefabPoolConfig(uLink.NetworkView prefab, bool isPooled, int initialPool, string original = "")
    {
        if (prefab == null)
        {
            Debug.LogError("No networkview on prefab in networkConfig " + original);
            return null;
        }

        if (prefab._manualViewID != 0 &&
            prefab._manualViewID != -1)
        {
            Debug.LogError("Prefab viewID must be set to Allocated or Unassigned", prefab);
            return null;
        }

        isPooled = isPooled && !DisablePooling;

        PooledNetworkObjectConfig instanceConfig;
        // An existing config for the same view is reused, so roles that point to one prefab share
        // one stack.
        if (!this._objectPools.TryGetValue(prefab, out instanceConfig))
        {
            instanceConfig = new PooledNetworkObjectConfig
            {
                Prefab = prefab,
                IsPooled = isPooled,
                InitialPool = initialPool
            };

            this._objectPools[prefab] = instanceConfig;
            // SetActive later toggles the object stored here, which is the root of the prefab's
            // hierarchy.
            prefab.prefabRoot = prefab.transform.root.gameObject;

            this._objectPoolLookup[ToLower(prefab.name)] = instanceConfig;
            this._objectPoolLookup[ToLower(prefab.name + "(clone)")] = instanceConfig;
        }

        // Merges the requests of every role that shares the view. For example, if Server asks for
        // pooling with 10 and Proxy asks for neither, the config stays pooled with InitialPool 10.
        instanceConfig.IsPooled |= isPooled;
        instanceConfig.InitialPool = Mathf.Max(instanceConfig.InitialPool, initialPool);

        return instanceConfig;
    }

    /// <summary>
    /// Unpooled configs go straight to uLink's instantiator. Pooled configs pop a stored instance,
    /// or create a new one when the stack is empty. The stack does not grow here; it grows when
    /// DestroyInstance returns the object.
    /// </summary>
    public uLink.NetworkView CreateInstance(PooledNetworkObjectConfig config, uLink.NetworkInstantiateArgs args)
    {
        uLink.NetworkView view;

        if (!config.IsPooled)
        {
            view = uLink.NetworkInstantiatorUtility.Instantiate(config.Prefab, args);
            return view;
        }

        if (config.Pool.Count > 0)
        {
            view = config.Pool.Pop();

            // The instance is detached from the pool container before its network view is set up
            // and it is activated.
            view.transform.parent = null;

            args.SetupNetworkView(view);

            SetActive(view, true);
        }
        else
        {  
            // A new copy is deactivated before the network view is set up, so it only becomes
            // active once configured.
            view = Instantiate(config.Prefab) as uLink.NetworkView;
            SetActive(view, false);

            view.transform.parent = null;

            // Keeps uLink from destroying a pool-owned object on the final disconnect.
            view.destroyOnFinalDisconnect = false;

            args.SetupNetworkView(view);

            SetActive(view, true);
        }

        return view;
    }
            
    /// <summary>
    /// The view id is reset and the initial data is released to the network manager's bit stream
    /// pool. Then the instance is either destroyed or deactivated, parented under the pool
    /// container and pushed.
    /// </summary>
    private void DestroyInstance(PooledNetworkObjectConfig config, uLink.NetworkView instance)
    {
        instance.SetUnassignedViewID();

        Singleton<HNetworkManager>.Instance.BitStreamPool.Release(instance.initialData);
        instance.initialData = null;

        if (!config.IsPooled)
        {
            uLink.NetworkInstantiatorUtility.Destroy(instance);
        }
        else
        {
            SetActive(instance, false);

            instance.transform.parent = config.GroupContainer;

            config.Pool.Push(instance);
        }
    }

    /// <summary>
    /// Does the same teardown as the pooled path, but always destroys the object.
    /// </summary>
    private void DestroyWithoutPool(uLink.NetworkView view)
    {
        Debug.LogWarning("Destroying prefab with default destroyer because no pool config was found: " + view.name);

        view.SetUnassignedViewID();

        Singleton<HNetworkManager>.Instance.BitStreamPool.Release(view.initialData);
        view.initialData = null;

        uLink.NetworkInstantiatorUtility.Destroy(view);
    }

    #endregion

    /// <summary>
    /// A count of -1 means use InitialPool. The loop tops the stack up to count in total rather
    /// than adding count: with 4 stored and count 10, it creates 6, and with 12 stored it creates
    /// none.
    /// </summary>
    public void ExpandPool(PooledNetworkObjectConfig config, int count = -1)
    {
        if (!config.IsPooled)
            return;

        // The container is created on first use as a child of this object and named after the
        // prefab plus " Pool".
        if (config.GroupContainer == null)
        {
            config.GroupContainer = new GameObject(config.Prefab.name + " Pool").transform;
            config.GroupContainer.transform.parent = this.transform;
        }

        if (count == -1)
            count = config.InitialPool;

        for (int i = config.Pool.Count; i < count; i++)
        {
            var instance = Instantiate(config.Prefab) as uLink.NetworkView;
            instance.destroyOnFinalDisconnect = false;
            SetActive(instance, false);

            instance.transform.parent = config.GroupContainer;

            config.Pool.Push(instance);
        }
    }

    /// <summary>
    /// Does nothing at all when no HNetworkManager exists. Destroying the container destroys the
    /// stored instances parented under it, while instances handed out elsewhere are left alone.
    /// </summary>
    public void DestroyPool(PooledNetworkObjectConfig config)
    {
        if (!Singleton<HNetworkManager>.HasInstance()) return;

        config.Pool.Clear();
        
        if (config.GroupContainer != null)
        {
            UnityEngine.Object.Destroy(config.GroupContainer.gameObject);
            config.GroupContainer = null;
        }
    }

    /// <summary>
    /// Each distinct input string gets one cache entry, and the cache is cleared by
    /// InitializePools.
    /// </summary>
    private string ToLower(string value)
    {
        string lower;

        if (!this._lowerCaseMap.TryGetValue(value, out lower))
        {
            lower = value.ToLower();
            this._lowerCaseMap[value] = lower;
        }

        return lower;
    }

    /// <summary>
    /// Toggles the whole prefab root rather than only the view's own object.
    /// </summary>
    private static void SetActive(uLink.NetworkView instance, bool value)
    {
        instance.prefabRoot.SetActive(value);
    }

    /// <summary>
    /// Tops every pooled config up to amount instances in total.
    /// </summary>
    public void ExpandPools(int amount)
    {
        foreach (var pool in this._objectPools)
        {
            ExpandPool(pool.Value, amount);
        }
    }

    public void AddNetworkPrefab(NetworkInstantiateConfig networkConfig)
    {
        // The error is only logged; the prefab is still set up and appended.
        if (this._initialized)
        {
            Debug.LogError("Cannot add Networked Entities after NetworkObjectPool has been initialised!");
        }


        // Prepares the main, owner and proxy objects; unset owner or proxy objects are skipped.
        SetupNetworkView(networkConfig.gameObject);

        SetupNetworkView(networkConfig.OwnerObject);
        SetupNetworkView(networkConfig.ProxyObject);


        // If the view component is missing, a null entry is added, and VerifyIntegrity removes it
        // at the next InitializePools.
        this.NetworkPrefabObjects.Add(networkConfig.GetComponent<uLinkNetworkView>());
    }

    private void SetupNetworkView(GameObject go)
    {
        if (go == null)
            return;

        var netView = go.GetComponent<uLinkNetworkView>();
        if (netView == null)
        {
            Debug.LogError("No NetworkView found on object " + go, go);
            return;
        }

        netView.stateSynchronization = uLink.NetworkStateSynchronization.Off;
        netView.securable = uLink.NetworkSecurable.Off;
        netView.rpcReceiver = uLink.RPCReceiver.All;

        // With an observed component set, RPCs go only to that component instead of all receivers.
        if (netView.observed != null)
            netView.rpcReceiver = uLink.RPCReceiver.ObservedOnly;

        netView.SetViewID(uLink.NetworkViewID.unassigned, uLink.NetworkPlayer.server);
    }

    public void VerifyIntegrity()
    {
        // Iterates backwards so that removing an entry does not shift entries still to be checked.
        for (var i = this.NetworkPrefabObjects.Count - 1; i >= 0; i--)
        {
            if (this.NetworkPrefabObjects[i] == null || this.NetworkPrefabObjects[i].Equals(null))
                this.NetworkPrefabObjects.RemoveAt(i);
        }
    }
}
