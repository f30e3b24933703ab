/*
 * Per-prefab settings edited on the component, plus the runtime form built from them: a numeric
 * identifier and the pool configs for the server, owner and proxy copies.
 */
using UnityEngine;

public class NetworkInstantiateConfig : MonoBehaviour 
{
    public GameObject OwnerObject;
    public GameObject ProxyObject;

    public bool AddToDefaultGroup = true;

    public bool PoolServer;
    public bool PoolProxy;
    public bool RequiresInstantSpawn = true;

    public int InitialPoolServer = 10;
    public int InitialPoolClient = 10;
}

public class NetworkInstantiateConfigInternal
{
    public ushort Identifier;

    public PooledNetworkObjectConfig Server;
    public PooledNetworkObjectConfig Owner;
    public PooledNetworkObjectConfig Proxy;

    public bool AddToDefaultGroup;
    public bool RequiresInstantSpawn;
}
