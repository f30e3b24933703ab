using System;
using Object = UnityEngine.Object;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    private static EBiomePreset BiomeAt(Vector2 position)
    {
        var cell = new BiomeCellData();
        BiomeManager.SceneInstance.FillGenerateBiomeData(position, cell);
        // Only the first biome entry of the filled cell is read.
        return (EBiomePreset)cell.Biome[0];
    }

    // setbiome forces the biome every position reports; "setbiome" alone clears the override.
    [Fact]
    public void SetBiomeOverridesTheBiomeAPositionReports()
    {
        Game.Host();
        Game.Run("setbiome desert");
        // "desert" forces ExtremeDesert.
        Assert.Equal(EBiomePreset.ExtremeDesert, BiomeAt(new Vector2(1000f, 1000f)));
        Game.Run("setbiome arctic");
        // A distant position reports the same forced biome, so the override does not depend on
        // position.
        Assert.Equal(EBiomePreset.Arctic, BiomeAt(new Vector2(10f, 4000f)));
        Game.Run("setbiome");
        Assert.Equal(EBiomePreset.None, BiomeManager.SceneInstance.OverridePreset);
    }

    // Once hosting, the ServerDirector takes the level's bounds and its meteor producer drops meteors inside them.
    [Fact]
    public void ServerDirectorMeteorsFallInsideThePlayableBounds()
    {
        Game.Host();
        var level = Object.FindObjectOfType<LevelRootRegister>();
        Assert.Equal(new Bounds(level.CenterOfMap, level.Size), ServerDirector.PlayableBounds);
        // Gives the producer up to 1000 one-second steps to drop a meteor.
        for (int i = 0; i < 1000 && Object.FindObjectOfType<MeteorController>() == null; i++)
        {
            PlayerLoop.Step(1f);
        }
        MeteorController meteor = Object.FindObjectOfType<MeteorController>();
        Assert.NotNull(meteor);
        Bounds flat = ServerDirector.PlayableBounds;
        // Bounds.Expand grows the size, so the height gains 10000 (5000 up and 5000 down). Only x
        // and z are really checked.
        flat.Expand(new Vector3(0f, 10000f, 0f));
        Assert.True(flat.Contains(meteor.transform.position));
    }

    // An admin types "spawn WeatherSandstorm"; the server's effector takes the player in through its
    // trigger and blows wind on him (the Wind stat reaches his client), the client's effector syncs and feeds the sky;
    // the client's dumpbiome lists the biome forced at his position.
    [Fact]
    public void AdminSpawnedSandstormBlowsWindOnThePlayer()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port + ";addadmin " + Steamworks.SteamUser.GetSteamID().m_SteamID))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager client = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => client.GameState == EGameState.ClientReady && client.FocusedPlayer != null, 60));
            Game.Run("spawn WeatherSandstorm");
            // ?. yields null until an effector exists, which does not compare equal to true.
            Assert.True(Game.StepUntil(() => Object.FindObjectOfType<WeatherEffectorClient>()?.IsInitialised == true, 30));
            EntityStats stats = client.FocusedPlayer.GetComponent<EntityStats>();
            // On failure the message shows the last 30 server lines.
            Assert.True(Game.StepUntil(() => stats.GetFluidEffect(EEntityFluidEffectType.Wind).GetValue() > 0, 60), string.Join("\n", server.Output.TakeLast(30)));
            Assert.False(Game.Logged("Exception"), string.Join("\n", Game.Log.Where(l => l.Contains("Exception"))));
            Assert.DoesNotContain(server.Output, l => l.Contains("Exception in SlowUpdate"));

            Game.Run("setbiome arctic");
            Game.Run("dumpbiome");
            Assert.True(Game.Logged("Biome: Arctic\tWeight: 255"));
        }
    }

    // AFK: with "afkkicktime 20" the AFKManager kicks a player who stays idle, once the time has passed.
    [Fact]
    public void IdlePlayerIsKickedAfterAfkKickTime()
    {
        GameManager game = Game.Host();
        Game.Run("afkkicktime 20");
        using (PlayerProcess client = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + game.ServerConfig.Port))
        {
            Assert.True(Game.StepUntil(() => Object.FindObjectOfType<PlayerStatManager>() != null, 90), string.Join("\n", client.Output));
            float spawned = Time.time;
            // The kick ends the player's session on the host.
            Assert.True(Game.StepFor(() => game.GetSessions().Count == 0, 60));
            // With a kick time of 20 s, the kick must come between 10 s and 40 s after the player
            // appeared.
            Assert.InRange(Time.time - spawned, 10f, 40f);
            Assert.True(client.WaitFor("Disconnected: AFK", 10));
        }
    }

    // On a client of a dedicated server the music fades in at ClientReady and the biome
    // ambience follows the biome at the player ("setbiome arctic" on the client: snow loops); "setbiome desert" typed on the server
    // warms its players (the ExternalTemperature rate reaches the owner; typed on a client it forces only that client's own biome
    // map). Walking into a spawned poison trap poisons the player: each poison damage shows the damage overlay (TakeDamage RPC),
    // and once health is down to 75 its client-side trigger sets the Health ambient level, whose handler fades in.
    [Fact]
    public void ServerBiomeAndPoisonReachTheOwnersStatsAndScreenEffects()
    {
        GameManager client;
        using (PlayerProcess server = Game.JoinAsAdminClient(out client))
        {
            Assert.True(Game.StepUntil(() => Non3DSoundManager.Instance.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip.name == "Blank"), 10));
            Game.Run("setbiome arctic");
            Assert.True(Game.StepUntil(() => Non3DSoundManager.Instance.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip.name.StartsWith("AmbientBiomeSnow")), 10));
            EntityStats stats = client.FocusedPlayer.GetComponent<EntityStats>();
            // Sent to the server process, unlike Game.Run, which types on this client.
            server.Send("setbiome desert");
            Assert.True(Game.StepUntil(() => stats.GetFluidEffect(EEntityFluidEffectType.ExternalTemperature).GetVelocity() >= 5f, 20));

            Game.Run("spawn PoisonTrap");
            Game.StepUntil(() => false, 2);
            MainMenuEvents.Instance.Resume();
            Rewired.ReInput.SetButton("MoveForwards", true);
            // Walking stops once the toxin passes 10, inside the trap's reach.
            Assert.True(Game.StepUntil(() => stats.GetFluidEffect(EEntityFluidEffectType.Toxin).GetValue() > 10f, 10));
            Rewired.ReInput.SetButton("MoveForwards", false);
            Assert.True(Game.StepUntil(() => DamageEffect.Instance.DirectionlessDamage.gameObject.activeSelf, 15));
            AmplifyColorEffect lut = CameraManager.Instance.WeaponCamera.GetComponent<AmplifyColorEffect>();
            // The blend stays at 0 until health is down to 75.
            Assert.Equal(0f, lut.BlendAmount);
            Assert.True(Game.StepUntil(() => lut.BlendAmount > 0.5f, 30), "health " + stats.GetFluidEffect(EEntityFluidEffectType.Health).GetValue());
            Assert.False(Game.Logged("Exception"), string.Join("\n", Game.Log.Where(l => l.Contains("Exception"))));
        }
    }

    // The level carries its biome cells: the joined client at the spawn stands in StartingCoast (his dumpbiome), and at midday
    // ("settime 0.5" on the server) the server gives him StartingCoast's external temperature (25), not the Arctic default's 0.
    [Fact]
    public void SpawnLiesInTheStartingCoast()
    {
        GameManager client;
        using (PlayerProcess server = Game.JoinAsAdminClient(out client))
        {
            Game.Run("dumpbiome");
            Assert.True(Game.Logged("Biome: StartingCoast\tWeight: 255"));
            IEntityFluidEffect temperature = client.FocusedPlayer.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.ExternalTemperature);
            server.Send("settime 0.5");
            // A rate above 20 tells StartingCoast's 25 apart from the Arctic default's 0.
            Assert.True(Game.StepUntil(() => temperature.GetVelocity() > 20f, 20), "velocity " + temperature.GetVelocity() + " value " + temperature.GetValue());
        }
    }
}
