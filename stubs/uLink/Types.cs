// Stand-in for uLink's small types (uLink networking library, absent here): players, view ids, message info, enums.
using System;
using UnityEngine;

namespace uLink
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class RPCAttribute : Attribute
    {
    }

    // Not an attribute: only lets `using RPC = uLink.RPC;` resolve, after which [RPC] binds to RPCAttribute.
    public static class RPC
    {
    }

    // Buffered modes are the base mode + 8, so (RPCMode)13 is AllExceptOwnerBuffered.
    public enum RPCMode
    {
        Server = 0,
        Others = 1,
        All = 2,
        Owner = 3,
        OthersExceptOwner = 4,
        AllExceptOwner = 5,
        OthersBuffered = 9,
        AllBuffered = 10,
        OthersExceptOwnerBuffered = 12,
        AllExceptOwnerBuffered = 13
    }

    [Flags]
    public enum NetworkFlags : byte
    {
        Normal = 0,
        Unreliable = 1,
        Unbuffered = 2,
        NoTimestamp = 4
    }

    [Flags]
    public enum NetworkAuthFlags : byte
    {
        None = 0
    }

    public enum NetworkStateSynchronization
    {
        Off,
        Reliable,
        Unreliable
    }

    public enum NetworkSecurable
    {
        Off,
        OnlyRPCs,
        OnlyStateSynchronization,
        Both
    }

    public enum RPCReceiver
    {
        Off,
        ObservedOnly,
        ThisGameObject,
        All
    }

    public enum NetworkConnectionError
    {
        NoError = 0,
        ConnectionFailed = 15,
        TooManyConnectedPlayers = 18,
        AlreadyConnectedToAnotherServer = 21,
        CreateSocketOrThreadFailure = 23
    }

    public enum NetworkDisconnection
    {
        Disconnected = 0,
        LostConnection = 1
    }

    public enum NetworkStatus
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting
    }

    public struct NetworkGroup
    {
        public int id;

        public NetworkGroup(int id)
        {
            this.id = id;
        }
    }

    public struct NetworkPlayer : IEquatable<NetworkPlayer>
    {
        public static readonly NetworkPlayer server = new NetworkPlayer(0);
        public static readonly NetworkPlayer unassigned = new NetworkPlayer(-1);

        public readonly int id;

        public NetworkPlayer(int id)
        {
            this.id = id;
        }

        public bool isServer => id == 0;

        public bool isConnected
        {
            get
            {
                NetworkPeer peer = Network.current;
                if (peer == null || peer.status != NetworkStatus.Connected || id < 0)
                {
                    return false;
                }
                if (peer.isServer)
                {
                    return id == 0 || peer.connections.ContainsKey(id);
                }
                return id == 0 || id == peer.player.id;
            }
        }

        public int averagePing
        {
            get
            {
                Connection c = Network.current?.ConnectionOf(this);
                return c == null ? 0 : (int)(c.ping * 1000);
            }
        }

        public string externalIP => Network.current?.ConnectionOf(this)?.ip ?? "127.0.0.1";
        public BitStream loginData
        {
            get
            {
                BitStream data = Network.current?.ConnectionOf(this)?.loginData;
                return data == null ? null : new BitStream(data.buffer, 0, data.length);
            }
        }
        public NetworkStatistics statistics => Network.GetStatistics(this);

        public object localData
        {
            get
            {
                object data = null;
                Network.current?.localData.TryGetValue(id, out data);
                return data;
            }
        }

        public void SetLocalData(object data)
        {
            if (Network.current != null)
            {
                Network.current.localData[id] = data;
            }
        }

        public bool Equals(NetworkPlayer other) => id == other.id;
        public override bool Equals(object obj) => obj is NetworkPlayer p && p.id == id;
        public override int GetHashCode() => id;
        public override string ToString() => id.ToString();
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.id == b.id;
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => a.id != b.id;
    }

    // subID is the number given to the constructor (the game keys its views by it); id is the same number.
    public struct NetworkViewID : IEquatable<NetworkViewID>
    {
        public static readonly NetworkViewID unassigned = new NetworkViewID(0, NetworkPlayer.unassigned);

        public readonly int id;
        public readonly NetworkPlayer owner;

        public NetworkViewID(int id, NetworkPlayer owner)
        {
            this.id = id;
            this.owner = owner;
        }

        public int subID => id;
        public bool isUnassigned => id == 0;

        public bool Equals(NetworkViewID other) => id == other.id;
        public override bool Equals(object obj) => obj is NetworkViewID v && v.id == id;
        public override int GetHashCode() => id;
        public override string ToString() => "ViewID " + id;
        public static bool operator ==(NetworkViewID a, NetworkViewID b) => a.id == b.id;
        public static bool operator !=(NetworkViewID a, NetworkViewID b) => a.id != b.id;
    }

    public class NetworkMessageInfo
    {
        public readonly NetworkPlayer sender;
        public readonly double localTimestamp;
        public readonly double rawServerTimestamp;
        public readonly NetworkFlags flags;
        public readonly NetworkView networkView;

        public NetworkMessageInfo(NetworkPlayer sender, double localTimestamp, double serverTimestamp, NetworkFlags flags, NetworkView networkView)
        {
            this.sender = sender;
            this.localTimestamp = localTimestamp;
            rawServerTimestamp = serverTimestamp;
            this.flags = flags;
            this.networkView = networkView;
        }

        public double timestamp => localTimestamp;
        public double serverTimestamp => rawServerTimestamp;
    }

    public class NetworkStatistics
    {
        public long bytesSent;
        public long bytesReceived;
        public long packetsSent;
        public long packetsReceived;
        public double bytesSentPerSecond;
        public double bytesReceivedPerSecond;
    }

    public class NetworkConfig
    {
        public int sendBufferSize = 64 * 1024;
        public float timeoutDelay = 30f;
    }

    public class NetworkInstantiateArgs
    {
        public Vector3 position;
        public Quaternion rotation;
        public NetworkViewID viewID;
        public NetworkPlayer owner;
        public NetworkGroup group;
        public string proxyPrefab;
        public string ownerPrefab;
        public string serverPrefab;
        public string cellAuthPrefab;
        public string cellProxyPrefab;
        public NetworkAuthFlags authFlags;
        public bool isManual;
        public BitStream initialData;

        public NetworkInstantiateArgs(Vector3 position, Quaternion rotation, NetworkViewID viewID, NetworkPlayer owner, NetworkGroup group,
            string proxyPrefab, string ownerPrefab, string serverPrefab, string cellAuthPrefab, string cellProxyPrefab,
            NetworkAuthFlags authFlags, bool isManual, BitStream initialData)
        {
            this.position = position;
            this.rotation = rotation;
            this.viewID = viewID;
            this.owner = owner;
            this.group = group;
            this.proxyPrefab = proxyPrefab;
            this.ownerPrefab = ownerPrefab;
            this.serverPrefab = serverPrefab;
            this.cellAuthPrefab = cellAuthPrefab;
            this.cellProxyPrefab = cellProxyPrefab;
            this.authFlags = authFlags;
            this.isManual = isManual;
            this.initialData = initialData;
        }

        public void SetupNetworkView(NetworkView view)
        {
            view.transform.position = position;
            view.transform.rotation = rotation;
            view.group = group;
            view.initialData = initialData;
            view.SetViewID(viewID, owner);
        }
    }

    public static class NetworkInstantiatorUtility
    {
        public static NetworkView Instantiate(NetworkView prefab, NetworkInstantiateArgs args)
        {
            NetworkView view = UnityEngine.Object.Instantiate(prefab) as NetworkView;
            args.SetupNetworkView(view);
            return view;
        }

        public static void Destroy(NetworkView view)
        {
            view.SetUnassignedViewID();
            UnityEngine.Object.Destroy(view.prefabRoot != null ? view.prefabRoot : view.gameObject);
        }
    }
}
