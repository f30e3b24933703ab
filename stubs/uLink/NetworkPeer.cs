// Stand-in for uLink's transport (uLink networking library, absent here): one server or client end, length-prefixed frames over TCP.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace uLink
{
    /// <summary>
    /// Every frame travels over one TCP stream per connection, so every RPC arrives reliably and in
    /// order; uLink, by contrast, sends over UDP and can deliver unreliable messages out of order.
    /// </summary>
    public sealed class NetworkPeer
    {
        internal const byte Hello = 1, Welcome = 2, Refuse = 3, Rpc = 4, Bye = 5, Ping = 6, Pong = 7;
        private const int Direct = -1;

        public readonly bool isServer;
        public NetworkStatus status;
        public NetworkPlayer player;
        internal double timeOffset;
        internal TcpListener listener;
        internal Connection server;
        internal readonly Dictionary<int, Connection> connections = new Dictionary<int, Connection>();
        internal readonly Dictionary<int, object> localData = new Dictionary<int, object>();
        internal readonly ConcurrentQueue<(Connection from, byte[] frame)> inbox = new ConcurrentQueue<(Connection, byte[])>();
        private int nextPlayerId;
        private double helloTime;
        private double nextPing;

        internal NetworkPeer(bool isServer)
        {
            this.isServer = isServer;
        }

        internal double Now => NetworkTime.localTime + timeOffset;

        internal Connection ConnectionOf(NetworkPlayer target)
        {
            if (!isServer)
            {
                return target.isServer ? server : null;
            }
            connections.TryGetValue(target.id, out Connection c);
            return c;
        }

        internal void StartAccepting()
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient tcp = listener.AcceptTcpClient();
                        new Connection(this, tcp, new NetworkPlayer(Interlocked.Increment(ref nextPlayerId))).StartReading();
                    }
                }
                catch (Exception)
                {
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        internal void StartConnecting(string host, int port, BitStream hello)
        {
            helloTime = NetworkTime.localTime;
            Thread thread = new Thread(() =>
            {
                TcpClient tcp = new TcpClient(AddressFamily.InterNetwork);
                try
                {
                    tcp.Connect(host, port);
                }
                catch (Exception)
                {
                    inbox.Enqueue((null, null));
                    return;
                }
                server = new Connection(this, tcp, NetworkPlayer.server);
                server.Send(hello.buffer, hello.length);
                server.StartReading();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        internal void Pump()
        {
            NetworkPeer saved = Network.current;
            Network.current = this;
            try
            {
                while (status != NetworkStatus.Disconnected && inbox.TryDequeue(out var item))
                {
                    try
                    {
                        Handle(item.from, item.frame);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                if (isServer && status == NetworkStatus.Connected && NetworkTime.localTime >= nextPing)
                {
                    nextPing = NetworkTime.localTime + 1;
                    BitStream ping = new BitStream(false);
                    ping.WriteByte(Ping);
                    ping.WriteDouble(NetworkTime.localTime);
                    foreach (Connection c in connections.Values)
                    {
                        c.Send(ping.buffer, ping.length);
                    }
                }
            }
            finally
            {
                if (Network.current == this)
                {
                    Network.current = saved;
                }
            }
        }

        private void Handle(Connection from, byte[] frame)
        {
            if (frame == null)
            {
                Closed(from);
                return;
            }
            BitStream s = new BitStream(frame, false);
            switch (s.ReadByte())
            {
                case Hello:
                    Accept(from, s.ReadRemaining());
                    break;
                case Welcome:
                    player = new NetworkPlayer(s.ReadInt32());
                    double now = NetworkTime.localTime;
                    timeOffset = s.ReadDouble() + (now - helloTime) / 2 - now;
                    status = NetworkStatus.Connected;
                    Network.Broadcast(this, "uLink_OnConnectedToServer");
                    break;
                case Refuse:
                    from.Close();
                    Network.Remove(this);
                    Network.Broadcast(this, "uLink_OnFailedToConnect", (NetworkConnectionError)s.ReadInt32());
                    break;
                case Bye:
                    from.byeReceived = true;
                    break;
                case Ping:
                    frame[0] = Pong;
                    from.Send(frame, frame.Length);
                    break;
                case Pong:
                    from.ping = from.ping == 0 ? NetworkTime.localTime - s.ReadDouble() : from.ping * 0.8 + (NetworkTime.localTime - s.ReadDouble()) * 0.2;
                    break;
                case Rpc:
                    Received(from, s);
                    break;
            }
        }

        private void Accept(Connection c, BitStream loginData)
        {
            if (connections.Count >= Network.maxConnections)
            {
                BitStream refuse = new BitStream(false);
                refuse.WriteByte(Refuse);
                refuse.WriteInt32((int)NetworkConnectionError.TooManyConnectedPlayers);
                c.Send(refuse.buffer, refuse.length);
                c.Close();
                return;
            }
            c.loginData = loginData;
            c.registered = true;
            connections[c.player.id] = c;
            BitStream welcome = new BitStream(false);
            welcome.WriteByte(Welcome);
            welcome.WriteInt32(c.player.id);
            welcome.WriteDouble(Now);
            c.Send(welcome.buffer, welcome.length);
            foreach (NetworkView view in NetworkView.All(this))
            {
                foreach (BufferedRPC rpc in view.buffered)
                {
                    if (Targets(rpc.mode, c.player, rpc.sender, view.owner))
                    {
                        Send(c, view.viewID.id, rpc.name, rpc.sender, Direct, c.player.id, rpc.timestamp, rpc.args);
                    }
                }
            }
            Network.Broadcast(this, "uLink_OnPlayerConnected", c.player);
        }

        private void Closed(Connection c)
        {
            if (isServer)
            {
                if (c.registered && connections.Remove(c.player.id))
                {
                    Network.Broadcast(this, "uLink_OnPlayerDisconnected", c.player);
                    localData.Remove(c.player.id);
                }
                return;
            }
            bool wasConnected = status == NetworkStatus.Connected;
            Network.Remove(this);
            if (wasConnected)
            {
                Network.Broadcast(this, "uLink_OnDisconnectedFromServer", c.byeReceived ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
            }
            else
            {
                Network.Broadcast(this, "uLink_OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
            }
        }

        private static bool Targets(RPCMode mode, NetworkPlayer who, NetworkPlayer sender, NetworkPlayer owner)
        {
            switch ((RPCMode)((int)mode & 7))
            {
                case RPCMode.Server: return who.isServer;
                case RPCMode.Owner: return who == owner;
                case RPCMode.Others: return who != sender;
                case RPCMode.All: return true;
                case RPCMode.OthersExceptOwner: return who != sender && who != owner;
                case RPCMode.AllExceptOwner: return who != owner;
            }
            return false;
        }

        internal void SendToPlayer(NetworkView view, string name, NetworkPlayer target, BitStream args)
        {
            if (target == player)
            {
                Execute(view.viewID.id, name, player, Now, args);
                return;
            }
            Connection c = isServer ? ConnectionOf(target) : server;
            if (c != null)
            {
                Send(c, view.viewID.id, name, player, Direct, target.id, Now, args);
            }
        }

        internal void SendToMode(NetworkView view, string name, RPCMode mode, BitStream args)
        {
            if (isServer)
            {
                Route(view.viewID.id, name, mode, player, Now, args, view.owner);
                return;
            }
            if (!(mode == RPCMode.Owner && view.owner == player))
            {
                Send(server, view.viewID.id, name, player, (int)mode, 0, Now, args);
            }
            if (Targets(mode, player, player, view.owner))
            {
                Execute(view.viewID.id, name, player, Now, args);
            }
        }

        // Server side: delivers an RPC sent to a mode by sender (the server itself or a client), buffering it if the mode says so.
        private void Route(int viewId, string name, RPCMode mode, NetworkPlayer sender, double timestamp, BitStream args, NetworkPlayer owner)
        {
            NetworkView view = NetworkView.Find(viewId, this);
            foreach (Connection c in connections.Values)
            {
                if (c.player != sender && Targets(mode, c.player, sender, owner))
                {
                    Send(c, viewId, name, sender, Direct, c.player.id, timestamp, args);
                }
            }
            if ((int)mode >= 8 && view != null)
            {
                view.buffered.Add(new BufferedRPC { name = name, mode = mode, sender = sender, timestamp = timestamp, args = args });
            }
            if (Targets(mode, player, sender, owner))
            {
                Execute(viewId, name, sender, timestamp, args);
            }
        }

        private void Received(Connection from, BitStream s)
        {
            int viewId = s.ReadInt32();
            string name = s.ReadString();
            NetworkPlayer sender = new NetworkPlayer(s.ReadInt32());
            int mode = s.ReadInt32();
            NetworkPlayer target = new NetworkPlayer(s.ReadInt32());
            double timestamp = s.ReadDouble();
            BitStream args = s.ReadRemaining();
            if (!isServer)
            {
                Execute(viewId, name, sender, timestamp, args);
                return;
            }
            sender = from.player;
            if (mode != Direct)
            {
                NetworkView view = NetworkView.Find(viewId, this);
                Route(viewId, name, (RPCMode)mode, sender, timestamp, args, view != null ? view.owner : NetworkPlayer.unassigned);
            }
            else if (target.isServer)
            {
                Execute(viewId, name, sender, timestamp, args);
            }
            else if (connections.TryGetValue(target.id, out Connection c))
            {
                Send(c, viewId, name, sender, Direct, target.id, timestamp, args);
            }
        }

        private void Execute(int viewId, string name, NetworkPlayer sender, double timestamp, BitStream args)
        {
            NetworkView view = NetworkView.Find(viewId, this);
            if (view == null)
            {
                Debug.LogWarning("uLink: RPC " + name + " for unknown view id " + viewId);
                return;
            }
            NetworkPeer saved = Network.current;
            Network.current = this;
            try
            {
                view.Dispatch(name, args, new NetworkMessageInfo(sender, timestamp - timeOffset, timestamp, NetworkFlags.Normal, view));
            }
            finally
            {
                Network.current = saved;
            }
        }

        private void Send(Connection c, int viewId, string name, NetworkPlayer sender, int mode, int target, double timestamp, BitStream args)
        {
            BitStream s = new BitStream(false);
            s.WriteByte(Rpc);
            s.WriteInt32(viewId);
            s.WriteString(name);
            s.WriteInt32(sender.id);
            s.WriteInt32(mode);
            s.WriteInt32(target);
            s.WriteDouble(timestamp);
            s.WriteBitStream(args);
            c.Send(s.buffer, s.length);
        }
    }

    internal sealed class Connection
    {
        public readonly NetworkPeer peer;
        public readonly NetworkPlayer player;
        public readonly string ip;
        public BitStream loginData;
        public bool registered;
        public bool byeReceived;
        public double ping;
        private readonly TcpClient tcp;
        private readonly NetworkStream stream;
        private readonly object sendLock = new object();
        private long bytesSent, bytesReceived, packetsSent, packetsReceived;
        private readonly NetworkStatistics stats = new NetworkStatistics();
        private double sampleTime;

        public Connection(NetworkPeer peer, TcpClient tcp, NetworkPlayer player)
        {
            this.peer = peer;
            this.tcp = tcp;
            this.player = player;
            tcp.NoDelay = true;
            stream = tcp.GetStream();
            IPEndPoint remote = (IPEndPoint)tcp.Client.RemoteEndPoint;
            ip = remote.Address.ToString();
            sampleTime = NetworkTime.localTime;
        }

        public void StartReading()
        {
            Thread thread = new Thread(ReadLoop);
            thread.IsBackground = true;
            thread.Start();
        }

        private void ReadLoop()
        {
            byte[] header = new byte[4];
            try
            {
                while (true)
                {
                    stream.ReadExactly(header, 0, 4);
                    byte[] frame = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
                    stream.ReadExactly(frame, 0, frame.Length);
                    Interlocked.Add(ref bytesReceived, frame.Length + 4);
                    Interlocked.Increment(ref packetsReceived);
                    peer.inbox.Enqueue((this, frame));
                }
            }
            catch (Exception)
            {
            }
            Close();
            peer.inbox.Enqueue((this, null));
        }

        public void Send(byte[] data, int length)
        {
            byte[] header = new byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(header, length);
            try
            {
                lock (sendLock)
                {
                    stream.Write(header, 0, 4);
                    stream.Write(data, 0, length);
                }
                Interlocked.Add(ref bytesSent, length + 4);
                Interlocked.Increment(ref packetsSent);
            }
            catch (Exception)
            {
                Close();
            }
        }

        public void Close()
        {
            tcp.Close();
        }

        public NetworkStatistics Statistics()
        {
            double now = NetworkTime.localTime;
            if (now - sampleTime >= 1)
            {
                stats.bytesSentPerSecond = (Interlocked.Read(ref bytesSent) - stats.bytesSent) / (now - sampleTime);
                stats.bytesReceivedPerSecond = (Interlocked.Read(ref bytesReceived) - stats.bytesReceived) / (now - sampleTime);
                stats.bytesSent = Interlocked.Read(ref bytesSent);
                stats.bytesReceived = Interlocked.Read(ref bytesReceived);
                sampleTime = now;
            }
            return new NetworkStatistics
            {
                bytesSent = Interlocked.Read(ref bytesSent),
                bytesReceived = Interlocked.Read(ref bytesReceived),
                packetsSent = Interlocked.Read(ref packetsSent),
                packetsReceived = Interlocked.Read(ref packetsReceived),
                bytesSentPerSecond = stats.bytesSentPerSecond,
                bytesReceivedPerSecond = stats.bytesReceivedPerSecond
            };
        }
    }
}
