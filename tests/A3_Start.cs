using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

public class A3_Start
{
    private const ulong PlayerId = SteamUser.DefaultSteamId;

    [Fact]
    public void ReadmeServerStartHostsTakesTypedCommandsAndAClientSpawns()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port + ";servername Test;maxplayers 10"))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            server.Send("servername");
            Assert.True(server.WaitFor("Server name: Test"));
            using (PlayerProcess client = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + port))
            {
                Assert.True(server.WaitFor("Spawned Player", 60));
                Assert.True(client.WaitFor("ClientPending -> ClientReady"));
                server.Send("kick 7656 Bye now");
                Assert.True(client.WaitFor("Disconnected: Bye now"));
            }
            server.Send("quit");
            Assert.True(server.WaitFor("Quitting"));
        }
    }

    [Fact]
    public void ConsoleCommandsCheckTheirArgumentsAndState()
    {
        GameManager game = Game.Start();
        Game.Run("savepath");
        Assert.True(Game.Logged("Invalid format, you must enter savepath"));
        Game.Run("nosuchcommand");
        Assert.True(Game.Logged("Unknown command: 'nosuchcommand'"));
        Game.Run("kick 7656 reason");
        Assert.True(Game.Logged("Must be executed on the server"));
        Game.Run("maxplayers 100");
        Assert.Equal(60, game.ServerConfig.MaxPlayers);
        Game.Run("servername My Server");
        Assert.Equal("My Server", game.ServerConfig.GameName);

        game.Host(Game.NextPort(), null, "DiemensLand");
        Assert.True(Game.StepUntil(() => game.GameState == EGameState.Hosting));
        Game.Run("maxplayers 61");
        Assert.True(Game.Logged("Can't increase max players while a server is running"));
        Game.Run("quit 5");
        Game.Run("cancelquit");
        Assert.False(game.IsShuttingDown());
        Game.Run("quit");
        Assert.True(Game.StepUntil(() => PlayerLoop.quitRequested, 5));
    }

    [Fact]
    public void BannedIdIsRefusedAtConnectUntilUnbanned()
    {
        GameManager game = Game.Host();
        Game.Run("ban " + PlayerId);
        Assert.True(Game.Logged("User banned " + PlayerId));
        try
        {
            using (PlayerProcess client = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + game.ServerConfig.Port))
            {
                Assert.True(Game.StepUntil(() => Game.Logged("Banned from server"), 60));
                Game.StepUntil(() => client.WaitFor("Disconnected: Banned from server", 0), 10);
                Assert.True(client.WaitFor("Disconnected: Banned from server", 1));
            }
        }
        finally
        {
            Game.Run("unban " + PlayerId);
        }
        Assert.True(Game.Logged("User unbanned"));
        using (Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + game.ServerConfig.Port))
        {
            Assert.True(Game.StepUntil(() => game.GetSessions().Values.Any(s => s.WorldPlayerEntity != null), 60));
        }
    }

    [Fact]
    public void SaveServerThenLoadServerRestoresThePlayers()
    {
        string saves = Path.Combine(Path.GetTempPath(), "a3-saves-" + Environment.ProcessId) + "/";
        Directory.CreateDirectory(saves);
        GameManager game = Game.Host();
        Game.Run("savepath " + saves);
        using (Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + game.ServerConfig.Port))
        {
            Assert.True(Game.StepUntil(() => game.GetSessions().Values.Any(s => s.WorldPlayerEntity != null), 60));
            Game.Run("saveserver A3Save");
            Assert.True(Game.StepUntil(() => Game.Logged("Writing to disk completed"), 30));
        }
        Assert.True(File.Exists(saves + "A3Save.hwb"));

        game = Game.Host();
        Assert.Null(game.GetIdentity(PlayerId));
        Game.Run("savepath " + saves);
        Game.Run("loadserver A3Save");
        PlayerIdentity identity = game.GetIdentity(PlayerId);
        Assert.NotNull(identity);
        Assert.NotNull(identity.PlayerStateByes);
    }

    [Fact]
    public void AdminClientGetsServerStatusRconTeleportAndChat()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port + ";addadmin " + PlayerId))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager game = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));

            Game.Run("serverstatus");
            Assert.True(Game.StepUntil(() => Game.Logged("---- Server Status ----")));
            Game.Run("rcon servername");
            Assert.True(server.WaitFor("RCON EXECUTE Player(" + PlayerId + "): servername"));
            Assert.True(Game.StepUntil(() => ConsoleManager.Instance.LogLines.Data.Any(l => l != null && l.Data.Text != null && l.Data.Text.Contains("SVR>>Server name: "))));
            Game.Run("teleport " + PlayerId + " player");
            Assert.True(server.WaitFor("Teleported Player to Player"));
            ChatManagerClient.Instance.SendChatClient("hello there");
            Assert.True(Game.StepUntil(() => ChatManagerClient.Instance.GetChatString().Contains("hello there")));
        }
        Game.Start();
    }

    [Fact]
    public void SetTimeMovesTheServerClock()
    {
        Game.Host();
        Game.Run("settime 0.25");
        Game.Step(2);
        Assert.InRange(TimeManager.Instance.GetCurrentGameTime().DayPercentage, 0.23f, 0.28f);
        Game.Run("settime 0.75");
        Game.Step(2);
        Assert.InRange(TimeManager.Instance.GetCurrentGameTime().DayPercentage, 0.73f, 0.78f);
    }
}
