// Stand-in for uLink.NetworkView, NetworkViewBase and uLink.MonoBehaviour (uLink networking library, absent here): view ids and RPC dispatch.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace uLink
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private NetworkView _networkView;

        public NetworkView networkView
        {
            get
            {
                if (_networkView == null)
                {
                    _networkView = GetComponent<NetworkView>() ?? GetComponentInParent<NetworkView>();
                }
                return _networkView;
            }
        }
    }

    public class NetworkViewBase : UnityEngine.MonoBehaviour
    {
        internal NetworkViewID _viewID;

        public NetworkViewID viewID
        {
            get => _viewID;
            set => ((NetworkView)this).SetViewID(value, owner);
        }

        public NetworkPlayer owner = NetworkPlayer.server;
    }

    public class NetworkView : NetworkViewBase
    {
        // Ids > 0 are fixed ids taken in Awake (scene views shared by server and client); 0 and -1 mean allocated/unassigned.
        public int _manualViewID;
        public GameObject prefabRoot;
        public bool destroyOnFinalDisconnect = true;
        public NetworkStateSynchronization stateSynchronization;
        public NetworkSecurable securable;
        public RPCReceiver rpcReceiver = RPCReceiver.All;
        public Component observed;
        public NetworkGroup group;
        public BitStream initialData;

        // The peer this view belongs to when a server and a client share one process (null: whichever peer looks it up).
        public NetworkPeer peer;
        internal readonly List<BufferedRPC> buffered = new List<BufferedRPC>();

        private static readonly Dictionary<int, List<NetworkView>> registry = new Dictionary<int, List<NetworkView>>();
        private static readonly Dictionary<(Type, string), MethodInfo> rpcMethods = new Dictionary<(Type, string), MethodInfo>();

        public NetworkView networkView => this;
        public Vector3 position => transform.position;
        public NetworkPeer Peer => peer ?? Network.current;
        public bool isOwner => Peer != null ? owner == Peer.player : owner.isServer;
        public bool isMine => isOwner;

        protected virtual void Awake()
        {
            if (_manualViewID > 0 && _viewID.isUnassigned)
            {
                SetViewID(new NetworkViewID(_manualViewID, NetworkPlayer.server), NetworkPlayer.server);
            }
        }

        protected virtual void OnDestroy()
        {
            Unregister();
        }

        public void SetViewID(NetworkViewID id, NetworkPlayer owner)
        {
            Unregister();
            this.owner = owner;
            _viewID = id;
            peer = null;
            if (id.isUnassigned)
            {
                return;
            }
            peer = Network.current;
            if (!registry.TryGetValue(id.id, out List<NetworkView> views))
            {
                registry[id.id] = views = new List<NetworkView>();
            }
            views.Add(this);
        }

        public void SetUnassignedViewID()
        {
            SetViewID(NetworkViewID.unassigned, owner);
        }

        private void Unregister()
        {
            buffered.Clear();
            if (!_viewID.isUnassigned && registry.TryGetValue(_viewID.id, out List<NetworkView> views))
            {
                views.Remove(this);
                if (views.Count == 0)
                {
                    registry.Remove(_viewID.id);
                }
            }
        }

        public static NetworkView Find(NetworkViewID id)
        {
            return Find(id.id, Network.current);
        }

        internal static NetworkView Find(int id, NetworkPeer peer)
        {
            if (!registry.TryGetValue(id, out List<NetworkView> views))
            {
                return null;
            }
            NetworkView any = null;
            foreach (NetworkView view in views)
            {
                if (view.peer == peer)
                {
                    return view;
                }
                if (view.peer == null)
                {
                    any = view;
                }
            }
            return any;
        }

        internal static IEnumerable<NetworkView> All(NetworkPeer peer)
        {
            List<NetworkView> found = new List<NetworkView>();
            foreach (int id in registry.Keys)
            {
                NetworkView view = Find(id, peer);
                if (view != null)
                {
                    found.Add(view);
                }
            }
            return found;
        }

        internal static void Unbind(NetworkPeer peer)
        {
            foreach (List<NetworkView> views in registry.Values)
            {
                foreach (NetworkView view in views)
                {
                    if (view.peer == peer)
                    {
                        view.peer = null;
                        view.buffered.Clear();
                    }
                }
            }
        }

        public void RPC(string rpcName, NetworkPlayer target, params object[] args)
        {
            RPC(NetworkFlags.Normal, rpcName, target, args);
        }

        public void RPC(string rpcName, RPCMode mode, params object[] args)
        {
            RPC(NetworkFlags.Normal, rpcName, mode, args);
        }

        public void UnreliableRPC(string rpcName, NetworkPlayer target, params object[] args)
        {
            RPC(NetworkFlags.Unreliable, rpcName, target, args);
        }

        public void UnreliableRPC(string rpcName, RPCMode mode, params object[] args)
        {
            RPC(NetworkFlags.Unreliable, rpcName, mode, args);
        }

        /// <summary>
        /// The flags argument is dropped here, so UnreliableRPC is sent the same way as RPC, unlike
        /// uLink, where NetworkFlags.Unreliable sends without guaranteed delivery.
        /// </summary>
        public void RPC(NetworkFlags flags, string rpcName, NetworkPlayer target, params object[] args)
        {
            if (CanSend(rpcName))
            {
                Peer.SendToPlayer(this, rpcName, target, Serialize(args));
            }
        }

        public void RPC(NetworkFlags flags, string rpcName, RPCMode mode, params object[] args)
        {
            if (CanSend(rpcName))
            {
                Peer.SendToMode(this, rpcName, mode, Serialize(args));
            }
        }

        private bool CanSend(string rpcName)
        {
            if (_viewID.isUnassigned)
            {
                Debug.LogError("uLink: RPC " + rpcName + " on a view without a view id (" + name + ")");
                return false;
            }
            return Peer != null && Peer.status == NetworkStatus.Connected;
        }

        private static BitStream Serialize(object[] args)
        {
            BitStream stream = new BitStream(false);
            if (args != null)
            {
                foreach (object arg in args)
                {
                    stream.Write(arg);
                }
            }
            return stream;
        }

        internal void Dispatch(string rpcName, BitStream args, NetworkMessageInfo info)
        {
            bool found = false;
            Component[] receivers = rpcReceiver == RPCReceiver.ObservedOnly && observed != null
                ? new[] { observed }
                : GetComponents<UnityEngine.MonoBehaviour>();
            foreach (Component receiver in receivers)
            {
                if (receiver == null)
                {
                    continue;
                }
                MethodInfo method = FindRPC(receiver.GetType(), rpcName);
                if (method == null)
                {
                    continue;
                }
                found = true;
                ParameterInfo[] parameters = method.GetParameters();
                object[] values = new object[parameters.Length];
                args.readPosition = 0;
                try
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        Type type = parameters[i].ParameterType;
                        values[i] = type == typeof(NetworkMessageInfo) ? info : args.ReadObject(type);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("uLink: bad arguments for RPC " + rpcName + " on " + name + ": " + e.Message);
                    continue;
                }
                try
                {
                    method.Invoke(receiver, values);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            if (!found)
            {
                Debug.LogError("uLink: no [RPC] method " + rpcName + " on " + name + " (" + _viewID + ")");
            }
        }

        private static MethodInfo FindRPC(Type type, string rpcName)
        {
            lock (rpcMethods)
            {
                if (!rpcMethods.TryGetValue((type, rpcName), out MethodInfo found))
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    for (Type t = type; t != null && found == null; t = t.BaseType)
                    {
                        foreach (MethodInfo m in t.GetMethods(flags))
                        {
                            if (m.Name == rpcName && (Attribute.IsDefined(m, typeof(RPCAttribute), true) || Attribute.IsDefined(m, typeof(UnityEngine.RPC), true)))
                            {
                                found = m;
                                break;
                            }
                        }
                    }
                    rpcMethods[(type, rpcName)] = found;
                }
                return found;
            }
        }
    }

    internal sealed class BufferedRPC
    {
        public string name;
        public RPCMode mode;
        public NetworkPlayer sender;
        public double timestamp;
        public BitStream args;
    }

    // Hidden object created at InitializeServer/Connect: pumps the received messages from the frame loop.
    public sealed class NetworkPump : UnityEngine.MonoBehaviour
    {
        private void Update()
        {
            Network.Pump();
        }
    }
}

public class uLinkNetworkView : uLink.NetworkView
{
}
