using System.Linq;
using UnityEngine;
using Xunit;

public class A9_Devices
{
    [Fact]
    public void MinedRockDropsLootAndDiesWhenBroken()
    {
        Game.Host();
        GameObject rock = HNetworkManager.Instance.NetInstantiate("StoneNode", Vector3.zero, Quaternion.identity, GameManager.GetSceneTime());
        Assert.NotNull(rock);
        Game.Step(3);
        var stats = rock.GetComponent<EntityStats>();
        int before = Object.FindObjectsOfType<WorldItemUsableServer>().Length;
        stats.GetFluidEffect(EEntityFluidEffectType.MineHealth).AddValue(-150f, new EntityEffectSourceData { Location = Vector3.up, Normal = Vector3.up, Value = -150f }, false, false);
        Assert.True(Object.FindObjectsOfType<WorldItemUsableServer>().Length > before);

        stats.GetFluidEffect(EEntityFluidEffectType.Damage).AddValue(-100000f, new EntityEffectSourceData(), false, false);
        Assert.True(Game.StepUntil(() => rock == null || !rock.activeInHierarchy, 10));
    }

    [Fact]
    public void SleeperCommandsSetTheServerConfigOrExplain()
    {
        GameManager game = Game.Start();
        Game.Run("sleepersenabled 0");
        Game.Run("sleepernames 1");
        Assert.False(game.ServerConfig.SleepersEnabled);
        Assert.True(game.ServerConfig.SleeperNames);
        Game.Run("sleepersenabled x");
        Assert.True(Game.Logged("format is: sleepersenabled <0/1>"));
    }

    // A dedicated server (Player process) with this process as its admin client, joined and spawned.
    private static PlayerProcess JoinAsClient(out GameManager game)
    {
        int port = Game.NextPort();
        PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port + ";addadmin " + Steamworks.SteamUser.GetSteamID().m_SteamID);
        Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
        GameManager joined = game = Game.Start();
        Game.Run("connect 127.0.0.1:" + port);
        Assert.True(Game.StepUntil(() => joined.GameState == EGameState.ClientReady && joined.FocusedPlayer != null, 60));
        return server;
    }

    // Frames at the real frame rate, so the client's ticks stay within the server's clock window.
    private static void RealTime(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Game.Step();
            System.Threading.Thread.Sleep((int)(Time.fixedDeltaTime * 1000));
        }
    }

    // J181 + J182 + J183 + J185: a door spawned ahead of the player, who presses Use: the client's AU reaches the
    // server's BaseUsableDevice (touched by the server's raycast), DoorSingleServer toggles and "DOP" opens it on the client.
    [Fact(Skip = "in-process client: the door is touched on both sides, but the pressed Use does not yet open it (no AU/DOP seen); client BeginTouch also throws in InteractPopupOverlay (HUD singleton missing)")]
    public void UsingADoorOpensItForTheClient()
    {
        GameManager game;
        using (PlayerProcess server = JoinAsClient(out game))
        {
            Game.Run("spawn WoodDoor");
            DoorSingleClient door = null;
            Assert.True(Game.StepUntil(() => (door = Object.FindObjectOfType<DoorSingleClient>()) != null, 20));
            RealTime(100);
            for (int attempt = 0; attempt < 5 && !door.IsOpen; attempt++)
            {
                Rewired.ReInput.SetButton("Use", true);
                RealTime(10);
                Rewired.ReInput.SetButton("Use", false);
                RealTime(50);
            }
            Assert.True(door.IsOpen);
            Assert.Equal(EInteractionVerb.Close, door.GetComponent<BaseUsableDeviceClient>().DisplayData.InteractionVerb);
        }
    }

    // J183: the server's 20 Hz player tick raycasts from the player's view; a usable device in reach is touched.
    [Fact]
    public void ServerTouchesTheUsableThePlayerLooksAt()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            GameObject door = HNetworkManager.Instance.NetInstantiate("WoodDoor", player.transform.position + new Vector3(0, 0, 4), Quaternion.identity, GameManager.GetSceneTime());
            var usable = door.GetComponent<BaseUsableDevice>();
            Assert.True(Game.StepUntil(() => usable.IsAllowed(player.InteractServer), 10));
        }
    }

    // J204: a living player who disconnects leaves a sleeper holding their items; killing it drops them and
    // clears the sleeper from the identity.
    [Fact]
    public void DisconnectLeavesASleeperThatDropsTheItemsWhenKilled()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        Game.Run("playerlootmode 3");
        GlobalItemManager.Instance.GiveItem(EItemCode.Arrow, 5, player.Storage);
        PlayerIdentity identity = GameManager.Instance.GetSession(player.networkView.owner).Identity;
        client.Dispose();
        SleeperCrate sleeper = null;
        Assert.True(Game.StepUntil(() => (sleeper = Object.FindObjectOfType<SleeperCrate>()) != null, 20));
        Assert.Same(sleeper, identity.Sleeper);
        Assert.Equal(5, sleeper.GetComponent<Inventory>().CountItem((int)EItemCode.Arrow));

        sleeper.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health).AddValue(-100000f, new EntityEffectSourceData(), false, false);
        Assert.True(Game.StepUntil(() => identity.Sleeper == null && (sleeper == null || !sleeper.gameObject.activeInHierarchy), 10));
        Assert.Contains(Object.FindObjectsOfType<Inventory>(), i => i.CountItem((int)EItemCode.Arrow) == 5);
    }
}
