using System.Linq;
using UnityEngine;
using Xunit;

public class NetworkingTests
{
    // The class-instance pool hands back a released instance before it grows, then doubles; `dumpleaks` reports it.
    [Fact]
    public void ClassInstancePoolReusesReleasedThenGrows()
    {
        Game.Start();
        ClassInstancePool pool = ClassInstancePool.Instance;
        // 100 live instances, so the next request after the reuse must grow the pool.
        var taken = Enumerable.Range(0, 100).Select(i => pool.GetNewInstance<Pathfinding.PooledUshortArray>()).ToList();
        pool.ReleaseInstance(taken[0]);
        // A released instance comes back first, as the very same object.
        Assert.Same(taken[0], pool.GetNewInstance<Pathfinding.PooledUshortArray>());
        // This one comes from growth, so it cannot be any instance already handed out.
        Assert.DoesNotContain(pool.GetNewInstance<Pathfinding.PooledUshortArray>(), taken);
        Game.Run("dumpleaks");
        // 200 is the count after doubling from the 100 already held.
        Assert.True(Game.Logged("Pathfinding.PooledUshortArray : 200"));
    }

    // Frame leases are handed out afresh within a frame and reused after HNetworkManager ends the frame;
    // a released long-term stream goes back cleared.
    [Fact]
    public void BitStreamPoolReusesLeasesEachFrame()
    {
        Game.Start();
        BitStreamPool pool = HNetworkManager.Instance.BitStreamPool;
        // Stepping first makes both leases below come from one frame the test controls.
        Game.Step();
        BitStreamPooled lease = pool.GetFrameLease();
        Assert.NotSame(lease, pool.GetFrameLease());
        Game.Step();
        // One frame later the first lease is handed out again.
        Assert.Same(lease, pool.GetFrameLease());

        int inUse = pool.GetCountInUse();
        BitStreamPooled stream = pool.GetStream(true, 7);
        // Data is written so that clearing on release shows as a zero length.
        stream.Stream.WriteInt32(42);
        Assert.Equal(inUse + 1, pool.GetCountInUse());
        pool.Release(stream);
        Assert.Equal(inUse, pool.GetCountInUse());
        Assert.Equal(0, stream.Stream._data.Length);
    }

    // A storage crate saved by "saveserver" (its pose, prefab name and inventory through ItemSerializer over a uLink
    // BitStream) is back with its items after "loadserver" on a fresh server.
    [Fact]
    public void SavedObjectLoadsPoseAndItems()
    {
        // The trailing slash lets the save path be joined by plain concatenation. The folder name
        // carries the process id to keep parallel runs apart.
        string saves = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "a2-saves-" + System.Environment.ProcessId) + "/";
        System.IO.Directory.CreateDirectory(saves);
        Game.Host();
        // Set again after each Host, since each call gives a fresh server.
        Game.Run("savepath " + saves);
        GameObject crate = HNetworkManager.Instance.NetInstantiate("StorageCrate", new Vector3(1030f, 0f, 1031f), Quaternion.identity, 0);
        GlobalItemManager.Instance.GiveItem(EItemCode.Arrow, 12, crate.GetComponent<Inventory>());
        Game.Run("saveserver A2Crate");
        // Waiting for the write to finish keeps the next Host from starting before the save is
        // complete.
        Assert.True(Game.StepUntil(() => Game.Logged("Writing to disk completed"), 30));

        Game.Host();
        Game.Run("savepath " + saves);
        Game.Run("loadserver A2Crate");
        // Single fails on zero crates or duplicates, so the fresh server must hold exactly the
        // loaded one.
        Inventory loaded = Object.FindObjectsOfType<Inventory>().Single(i => i.name.StartsWith("StorageCrate"));
        Assert.Equal(new Vector3(1030f, 0f, 1031f), loaded.transform.position);
        Assert.Equal(12, loaded.CountItem((int)EItemCode.Arrow));
    }

    // A player who joins later gets the first player's proxy (NetInstantiate to the default group) and
    // the server's buffered "CUR" RPC with its argument (3 ticks a proxy update; the proxy starts at 1).
    [Fact]
    public void LaterClientGetsTheFirstPlayersProxyAndBufferedRpc()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            // Only the first player takes this id. The variable is cleared right after start, so
            // this process joins under a different id.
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
                // Waiting for 3 proves the buffered CUR call reached the proxy, since it starts at
                // 1.
                Assert.True(Game.StepUntil(() => (proxy = Object.FindObjectOfType<NetworkEntityManagerPlayerProxy>()) != null && proxy.TicksPerUpdate == 3, 10));
                Assert.Equal("PlayerProxy(Clone)", proxy.name);
                Assert.Equal(new Vector3(1025f, 0f, 1025f), proxy.transform.position);
                Assert.NotNull(game.FocusedPlayer.GetComponent<NetworkEntityManagerPlayerOwner>());
            }
        }
    }

    // An item the client drops is ticked by the server's world-item manager: its buffered CUR and
    // its rest update R reach the proxy through WorldItemRPCRouter; the proxy shows its renderers only once a state came.
    [Fact]
    public void DroppedItemsProxyReceivesItsTickUpdates()
    {
        int port = Game.NextPort();
        // Makes this process's player an admin, so its "g" command is accepted.
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port + ";addadmin " + Steamworks.SteamUser.GetSteamID().m_SteamID))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager game = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Game.Run("g " + (int)EItemCode.Wood + " 10");
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Wood) == 10));
            // Marks the log position, so only lines written after the drop are checked.
            int logged = Game.Log.Count;
            WorldItemInteractClient look = inventory.GetComponent<WorldItemInteractClient>();
            inventory.DropSlot(0, look.transform.position, look.LookDirection);
            NetworkEntityManagerWorldItemProxy proxy = null;
            Assert.True(Game.StepUntil(() => (proxy = Object.FindObjectOfType<NetworkEntityManagerWorldItemProxy>()) != null));
            Renderer renderer = proxy.GetComponent<Renderer>();
            // Renderers turn on only once a state has arrived, so this proves an update got
            // through.
            Assert.True(Game.StepUntil(() => renderer.enabled, 10));
            Game.Step(10);
            // Each log is locked while read, so it cannot change during the scan.
            lock (Game.Log) Assert.DoesNotContain(Game.Log.Skip(logged), l => l.Contains("uLink:") || l.Contains("Exception"));
            lock (server.Output) Assert.DoesNotContain(server.Output, l => l.Contains("Exception"));
        }
    }
}
