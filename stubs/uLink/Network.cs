// Stand-in for uLink.Network and uLink.NetworkTime (uLink networking library, absent here): server and client over TCP, pumped from the frame loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace uLink
{
    public static class NetworkTime
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public static double localTime => clock.Elapsed.TotalSeconds;
        public static double serverTime => localTime + (Network.current?.timeOffset ?? 0);
    }

    public static class Network
    {
        public static NetworkConfig config = new NetworkConfig();
        public static int maxConnections;

        // The peer the static members speak for. Set by InitializeServer/Connect and while a peer's messages are pumped;
        // a test running a server and a client in one process may set it to choose the side.
        public static NetworkPeer current;
        public static NetworkPeer serverPeer { get; private set; }
        public static NetworkPeer clientPeer { get; private set; }

        private static GameObject pump;

        public static bool isServer => current != null && current.isServer && current.status == NetworkStatus.Connected;
        public static bool isClient => current != null && !current.isServer && current.status == NetworkStatus.Connected;
        public static NetworkStatus status => current?.status ?? NetworkStatus.Disconnected;
        public static NetworkPlayer player => current?.player ?? NetworkPlayer.unassigned;

        public static NetworkPlayer[] connections
        {
            get
            {
                if (current == null || current.status != NetworkStatus.Connected)
                {
                    return new NetworkPlayer[0];
                }
                if (!current.isServer)
                {
                    return new[] { NetworkPlayer.server };
                }
                NetworkPlayer[] players = new NetworkPlayer[current.connections.Count];
                int i = 0;
                foreach (Connection c in current.connections.Values)
                {
                    players[i++] = c.player;
                }
                return players;
            }
        }

        /// <summary>
        /// The useNat argument is ignored here, while uLink, like Unity's legacy networking, uses
        /// NAT punchthrough when it is true.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int maxConnections, int listenPort, bool useNat = false)
        {
            if (serverPeer != null)
            {
                return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            }
            NetworkPeer peer = new NetworkPeer(true);
            try
            {
                peer.listener = new TcpListener(IPAddress.Any, listenPort);
                peer.listener.Start();
            }
            catch (Exception e)
            {
                Debug.LogError("uLink: cannot listen on port " + listenPort + ": " + e.Message);
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            Network.maxConnections = maxConnections;
            peer.status = NetworkStatus.Connected;
            peer.player = NetworkPlayer.server;
            serverPeer = current = peer;
            peer.StartAccepting();
            EnsurePump();
            Broadcast(peer, "uLink_OnServerInitialized");
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string host, int remotePort, params object[] loginData)
        {
            if (clientPeer != null)
            {
                return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            }
            BitStream hello = new BitStream(false);
            hello.WriteByte(NetworkPeer.Hello);
            foreach (object arg in loginData ?? new object[0])
            {
                hello.Write(arg);
            }
            NetworkPeer peer = new NetworkPeer(false);
            peer.status = NetworkStatus.Connecting;
            peer.player = NetworkPlayer.unassigned;
            clientPeer = current = peer;
            peer.StartConnecting(host, remotePort, hello);
            EnsurePump();
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect(int timeout = 0)
        {
            NetworkPeer peer = current;
            if (peer == null)
            {
                return;
            }
            if (peer.isServer)
            {
                peer.listener.Stop();
                foreach (Connection c in new List<Connection>(peer.connections.Values))
                {
                    c.Send(new[] { NetworkPeer.Bye }, 1);
                    c.Close();
                }
            }
            else
            {
                peer.server?.Close();
            }
            bool wasConnected = peer.status == NetworkStatus.Connected;
            Remove(peer);
            if (wasConnected)
            {
                Broadcast(peer, "uLink_OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
            }
        }

        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification, int timeout = 0)
        {
            if (current == null)
            {
                return;
            }
            Connection c = current.ConnectionOf(target);
            if (c != null)
            {
                if (sendDisconnectionNotification)
                {
                    c.Send(new[] { NetworkPeer.Bye }, 1);
                }
                c.Close();
            }
        }

        public static NetworkStatistics GetStatistics(NetworkPlayer player)
        {
            Connection c = current?.ConnectionOf(player);
            return c == null ? new NetworkStatistics() : c.Statistics();
        }

        // Handles everything received since the last call; the hidden pump object calls it every frame.
        public static void Pump()
        {
            if (serverPeer != null)
            {
                serverPeer.Pump();
            }
            if (clientPeer != null)
            {
                clientPeer.Pump();
            }
        }

        internal static void Remove(NetworkPeer peer)
        {
            peer.status = NetworkStatus.Disconnected;
            peer.connections.Clear();
            peer.localData.Clear();
            NetworkView.Unbind(peer);
            if (serverPeer == peer)
            {
                serverPeer = null;
            }
            if (clientPeer == peer)
            {
                clientPeer = null;
            }
            if (current == peer)
            {
                current = serverPeer ?? clientPeer ?? peer;
            }
        }

        private static void EnsurePump()
        {
            if (pump == null)
            {
                pump = new GameObject("uLinkPump");
                pump.AddComponent<NetworkPump>();
                UnityEngine.Object.DontDestroyOnLoad(pump);
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> callbacks = new Dictionary<(Type, string), MethodInfo>();

        // Calls the named uLink_On... method on every active MonoBehaviour that has one, as that peer.
        internal static void Broadcast(NetworkPeer peer, string method, params object[] args)
        {
            NetworkPeer saved = current;
            current = peer;
            try
            {
                foreach (UnityEngine.MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
                {
                    MethodInfo m = Callback(behaviour.GetType(), method);
                    if (m == null)
                    {
                        continue;
                    }
                    try
                    {
                        m.Invoke(behaviour, m.GetParameters().Length == 0 ? null : args);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }
                }
            }
            finally
            {
                if (current == peer)
                {
                    current = saved;
                }
            }
        }

        private static MethodInfo Callback(Type type, string method)
        {
            if (!callbacks.TryGetValue((type, method), out MethodInfo found))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethod(method, flags);
                }
                callbacks[(type, method)] = found;
            }
            return found;
        }
    }
}
