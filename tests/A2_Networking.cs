using System.Linq;
using UnityEngine;
using Xunit;

public class A2_Networking
{
    [Pool(2)]
    public class PooledToken
    {
    }

    // J6: the class-instance pool hands back a released instance before it grows, then doubles; `dumpleaks` reports it.
    [Fact]
    public void ClassInstancePoolReusesReleasedThenGrows()
    {
        Game.Start();
        ClassInstancePool pool = ClassInstancePool.Instance;
        PooledToken first = pool.GetNewInstance<PooledToken>();
        PooledToken second = pool.GetNewInstance<PooledToken>();
        pool.ReleaseInstance(first);
        Assert.Same(first, pool.GetNewInstance<PooledToken>());
        PooledToken third = pool.GetNewInstance<PooledToken>();
        Assert.NotSame(first, third);
        Assert.NotSame(second, third);
        Game.Run("dumpleaks");
        Assert.True(Game.Logged("PooledToken : 4"));
    }

    // J7: frame leases are handed out afresh within a frame and reused after HNetworkManager ends the frame;
    // a released long-term stream goes back cleared.
    [Fact]
    public void BitStreamPoolReusesLeasesEachFrame()
    {
        Game.Start();
        BitStreamPool pool = HNetworkManager.Instance.BitStreamPool;
        Game.Step();
        BitStreamPooled lease = pool.GetFrameLease();
        Assert.NotSame(lease, pool.GetFrameLease());
        Game.Step();
        Assert.Same(lease, pool.GetFrameLease());

        int inUse = pool.GetCountInUse();
        BitStreamPooled stream = pool.GetStream(true, 7);
        stream.Stream.WriteInt32(42);
        Assert.Equal(inUse + 1, pool.GetCountInUse());
        pool.Release(stream);
        Assert.Equal(inUse, pool.GetCountInUse());
        Assert.Equal(0, stream.Stream._data.Length);
    }

    // J19 + J20: a saved object's pose, prefab name and inventory (ItemSerializer over a uLink BitStream) load into a fresh copy.
    [Fact]
    public void SavedObjectLoadsPoseAndItems()
    {
        Game.Start();
        GameObject source = new GameObject("Crate(Clone)");
        Inventory inventory = source.AddComponent<Inventory>();
        GameObjectSerializer serializer = source.AddComponent<GameObjectSerializer>();
        source.transform.position = new Vector3(1f, 2f, 3f);
        inventory.Items[3] = new ItemInstance(GlobalItemManager.Instance.GetItem((int)EItemCode.Arrow), 12) { AuxData = 5 };

        HurtworldSerialization.GameObjectSerializationContainer container = serializer.GetContainer();
        GameObject copy = new GameObject("Crate");
        Inventory loaded = copy.AddComponent<Inventory>();
        copy.AddComponent<GameObjectSerializer>().LoadFromContainer(container);

        Assert.Equal("Crate", container.PrefabName);
        Assert.Equal(new Vector3(1f, 2f, 3f), copy.transform.position);
        Assert.Equal((int)EItemCode.Arrow, loaded.Items[3].Item.ItemId);
        Assert.Equal(12, loaded.Items[3].StackSize);
        Assert.Equal(5, loaded.Items[3].AuxData);
        Assert.Equal(1, loaded.Items.Count(i => i != null));
    }

    // J2 + J1 + J14: a player who joins later gets the first player's proxy (NetInstantiate to the default group) and
    // the server's buffered "CUR" RPC with its argument (3 ticks a proxy update; the proxy starts at 1).
    [Fact]
    public void LaterClientGetsTheFirstPlayersProxyAndBufferedRpc()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            System.Environment.SetEnvironmentVariable("STEAM_ID", "76561197960265730");
            PlayerProcess first = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + port);
            System.Environment.SetEnvironmentVariable("STEAM_ID", null);
            using (first)
            {
                Assert.True(server.WaitFor("Spawned Player", 60));
                GameManager game = Game.Start();
                Game.Run("connect 127.0.0.1:" + port);
                Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));
                NetworkEntityManagerPlayerProxy proxy = null;
                Assert.True(Game.StepUntil(() => (proxy = Object.FindObjectOfType<NetworkEntityManagerPlayerProxy>()) != null && proxy.TicksPerUpdate == 3, 10));
                Assert.Equal("PlayerProxy(Clone)", proxy.name);
                Assert.Equal(new Vector3(1025f, 0f, 1025f), proxy.transform.position);
                Assert.NotNull(game.FocusedPlayer.GetComponent<NetworkEntityManagerPlayerOwner>());
            }
        }
    }

    // J12 + J13 + J16 + J245: an item the client drops is ticked by the server's world-item manager: its buffered CUR and
    // its rest update R reach the proxy through WorldItemRPCRouter; the proxy shows its renderers only once a state came.
    [Fact]
    public void DroppedItemsProxyReceivesItsTickUpdates()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port + ";addadmin " + Steamworks.SteamUser.GetSteamID().m_SteamID))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager game = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Game.Run("g " + (int)EItemCode.Wood + " 10");
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Wood) == 10));
            int logged = Game.Log.Count;
            WorldItemInteractClient look = inventory.GetComponent<WorldItemInteractClient>();
            inventory.DropSlot(0, look.transform.position, look.LookDirection);
            NetworkEntityManagerWorldItemProxy proxy = null;
            Assert.True(Game.StepUntil(() => (proxy = Object.FindObjectOfType<NetworkEntityManagerWorldItemProxy>()) != null));
            Renderer renderer = proxy.GetComponent<Renderer>();
            Assert.True(Game.StepUntil(() => renderer.enabled, 10));
            Game.Step(10);
            lock (Game.Log) Assert.DoesNotContain(Game.Log.Skip(logged), l => l.Contains("uLink:") || l.Contains("Exception"));
            lock (server.Output) Assert.DoesNotContain(server.Output, l => l.Contains("Exception"));
        }
    }
}
