/*
 * End-to-end tests of the game's console commands, run either in this process or in separate
 * Player processes started with "-exec" and a list of commands separated by semicolons. Commands
 * for a server process go through Send, and its output is checked with WaitFor. Commands for this
 * process go through Game.Run and are checked with Game.Logged, or with Game.StepUntil, which
 * steps the game loop until a condition holds or a timeout in seconds runs out. Each test takes a
 * fresh port from Game.NextPort so servers don't collide, and it cleans up any shared PlayerPrefs,
 * ban entries and files it touches.
 */
using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

public class StartTests
{
    /// <summary>
    /// The id used in ban, addadmin, mute and teleport commands; the playerid check near the end
    /// shows that this process's client reports this id.
    /// </summary>
    private const ulong PlayerId = SteamUser.DefaultSteamId;

    [Fact]
    public void ReadmeServerStartHostsTakesTypedCommandsAndAClientSpawns()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port + ";servername Test;maxplayers 10"))
        {
            // Hosting can take a while in batch mode, so the first wait allows 60 seconds.
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            server.Send("servername");
            Assert.True(server.WaitFor("Server name: Test"));
            // The client process is disposed before the server is told to quit, so the quit check
            // below runs with no one connected.
            using (PlayerProcess client = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + port))
            {
                Assert.True(server.WaitFor("Spawned Player", 60));
                Assert.True(client.WaitFor("ClientPending -> ClientReady"));
                // The text after the id is the reason, and the client's disconnect line must carry
                // it word for word.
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
        // Without its path argument the command is rejected instead of clearing the setting.
        Game.Run("savepath");
        Assert.True(Game.Logged("Invalid format, you must enter savepath"));
        Game.Run("nosuchcommand");
        Assert.True(Game.Logged("Unknown command: 'nosuchcommand'"));
        Game.Run("kick 7656 reason");
        // Nothing is hosted yet, so kick is refused in this process.
        Assert.True(Game.Logged("Must be executed on the server"));
        Game.Run("maxplayers 100");
        // A request for 100 is clamped, leaving 60 as the stored limit.
        Assert.Equal(60, game.ServerConfig.MaxPlayers);
        Game.Run("servername My Server");
        Assert.Equal("My Server", game.ServerConfig.GameName);
        Game.Run("serveraccounttoken AbC123");
        Assert.Equal("AbC123", game.ServerConfig.ServerAccountToken);

        game.Host(Game.NextPort(), null, "DiemensLand");
        Assert.True(Game.StepUntil(() => game.GameState == EGameState.Hosting));
        // Once the server is running, even 61 (one above the limit) is refused, because the limit
        // can't be raised while hosting.
        Game.Run("maxplayers 61");
        Assert.True(Game.Logged("Can't increase max players while a server is running"));
        Game.Run("quit 5");
        Game.Run("cancelquit");
        // "quit 5" only schedules the shutdown, and cancelquit clears it before it fires.
        Assert.False(game.IsShuttingDown());
        Game.Run("quit");
        // A plain quit has no delay, so the quit request should appear within 5 seconds.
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
                // Polling the client with a zero timeout keeps stepping this host, which must
                // process the refusal before the client can log its disconnect.
                Game.StepUntil(() => client.WaitFor("Disconnected: Banned from server", 0), 10);
                Assert.True(client.WaitFor("Disconnected: Banned from server", 1));
            }
        }
        finally
        {
            // The unban runs in finally, so a failed assertion above still leaves the id unbanned
            // for the checks below.
            Game.Run("unban " + PlayerId);
        }
        Assert.True(Game.Logged("User unbanned"));
        using (Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + game.ServerConfig.Port))
        {
            // Once unbanned, the same id gets a session with a spawned player entity.
            Assert.True(Game.StepUntil(() => game.GetSessions().Values.Any(s => s.WorldPlayerEntity != null), 60));
        }
    }

    [Fact]
    public void SaveServerThenLoadServerRestoresThePlayers()
    {
        // The process id keeps save folders of parallel runs apart. The trailing slash matters
        // because the file name is appended directly at the check below.
        string saves = Path.Combine(Path.GetTempPath(), "a3-saves-" + Environment.ProcessId) + "/";
        Directory.CreateDirectory(saves);
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            server.Send("savepath " + saves);
            WeaponsTests.Equip(game, (int)EItemCode.Sunscreen);
            EntityStats stats = game.FocusedPlayer.GetComponent<EntityStats>();
            // Firing the equipped sunscreen must give the player its binary effect before the
            // save, so the reload has a state to restore.
            Assert.True(Game.Press("PrimaryFire", () => stats.HasBinaryEffect(EEntityBinaryEffectType.Sunscreen)));
            server.Send("saveserver A3Save");
            Assert.True(server.WaitFor("Writing to disk completed"));
        }
        // The server process is disposed by now, so the file on disk is all that remains of the
        // save.
        Assert.True(File.Exists(saves + "A3Save.hwb"));

        game = Game.Host();
        // The fresh host knows nothing of the player until the save is loaded.
        Assert.Null(game.GetIdentity(PlayerId));
        Game.Run("savepath " + saves);
        Game.Run("loadserver A3Save");
        PlayerIdentity identity = game.GetIdentity(PlayerId);
        Assert.NotNull(identity);
        // Loading restores the stored player state before any client connects.
        Assert.NotNull(identity.PlayerStateByes);
        using (Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + game.ServerConfig.Port))
        {
            PlayerStatManager player = null;
            // The spawned player gets its stats from the loaded state, so the sunscreen effect
            // reappears.
            Assert.True(Game.StepUntil(() => (player = UnityEngine.Object.FindObjectOfType<PlayerStatManager>()) != null, 60));
            Assert.True(player.Stats.HasBinaryEffect(EEntityBinaryEffectType.Sunscreen));
        }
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
            // The server process was started with this id as admin, which the rcon and teleport
            // commands below rely on.
            Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));

            Game.Run("serverstatus");
            Assert.True(Game.StepUntil(() => Game.Logged("---- Server Status ----")));
            Game.Run("rcon servername");
            Assert.True(server.WaitFor("RCON EXECUTE Player(" + PlayerId + "): servername"));
            // Slots in the log buffer can be null. The server's reply comes back with an "SVR>>"
            // prefix.
            Assert.True(Game.StepUntil(() => ConsoleManager.Instance.LogLines.Data.Any(l => l != null && l.Data.Text != null && l.Data.Text.Contains("SVR>>Server name: "))));
            Game.Run("teleport " + PlayerId + " player");
            Assert.True(server.WaitFor("Teleported Player to Player"));
            ChatManagerClient.Instance.SendChatClient("hello there");
            Assert.True(Game.StepUntil(() => ChatManagerClient.Instance.GetChatString().Contains("hello there")));
        }
        // Once the server process is disposed, Game.Start runs again in this process, as at the
        // end of the moderation test.
        Game.Start();
    }

    [Fact]
    public void SetTimeMovesTheServerClock()
    {
        Game.Host();
        // The clock keeps running during the two steps, so the check allows a small window around
        // the set value instead of an exact match.
        Game.Run("settime 0.25");
        Game.Step(2);
        Assert.InRange(TimeManager.Instance.GetCurrentGameTime().DayPercentage, 0.23f, 0.28f);
        Game.Run("settime 0.75");
        Game.Step(2);
        Assert.InRange(TimeManager.Instance.GetCurrentGameTime().DayPercentage, 0.73f, 0.78f);
    }

    // Moderation, client session commands, debug overlay and count/destroyall: a non-admin client in this process, the server a Player process.
    [Fact]
    public void ModerationSessionAndObjectCommandsWithAClient()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager game = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));
            Game.Run("mute " + PlayerId + " 60");
            // Like kick, mute is refused on a client.
            Assert.True(Game.Logged("Must be executed on the server!"));
            server.Send("mute 123 60");
            // Muting an id with no matching player reports the failure instead of muting.
            Assert.True(server.WaitFor("No player found with ID 123"));

            server.Send("mute " + PlayerId + " 60");
            Assert.True(server.WaitFor("Muted player " + PlayerId + " for 60 seconds"));
            ChatManagerClient.Instance.SendChatClient("muted words");
            string before = ChatManagerClient.Instance.GetChatString();
            // The check waits for any change to the chat before testing for absence, so it doesn't
            // pass simply because the server hasn't answered yet.
            Assert.True(Game.StepUntil(() => ChatManagerClient.Instance.GetChatString() != before));
            Assert.DoesNotContain("muted words", ChatManagerClient.Instance.GetChatString());
            server.Send("unmute " + PlayerId);
            Assert.True(server.WaitFor("Unmuted player " + PlayerId));
            ChatManagerClient.Instance.SendChatClient("free words");
            Assert.True(Game.StepUntil(() => ChatManagerClient.Instance.GetChatString().Contains("free words")));
            server.Send("adminmessage Restart soon");
            Assert.True(Game.StepUntil(() => ChatManagerClient.Instance.GetChatString().Contains("Restart soon")));

            Game.Run("playerid");
            Assert.Equal(PlayerId.ToString(), Game.Log.Last());
            // With "debug 1" the owner's player dumps its network rates into the overlay; "debug 0" clears it
            Game.Run("debug 1");
            // The check looks at the overlay entry keyed 89 and needs its text to end in " - IN".
            Assert.True(Game.StepUntil(() => InstantDebug.Instance.Lines.TryGetValue(89, out string rate) && rate.EndsWith(" - IN"), 5));
            Game.Run("debug 0");
            Assert.Empty(InstantDebug.Instance.Lines);
            Game.Run("changename ab");
            // "ab" has two characters, below the allowed range of 3 to 13.
            Assert.True(Game.Logged("Names must be between 3 and 13 characters"));
            try
            {
                Game.Run("changename Newname");
                // The server logs the new name in lower case.
                Assert.True(server.WaitFor("changed name to newname"));
            }
            finally
            {
                // The renamed player name is stored in PlayerPrefs, so it is deleted even when the
                // test fails.
                PlayerPrefs.DeleteKey("PlayerName");
            }
            server.Send("count player(clone)");
            // Only the one connected client's player matches the name, so exactly one object is
            // found and then destroyed.
            Assert.True(server.WaitFor("Found 1 objects"));
            server.Send("destroyall player(clone)");
            Assert.True(server.WaitFor("Destroyed 1 objects"));
        }
        Game.Start();
    }

    // Cheat and debug commands on a listen server.
    [Fact]
    public void CheatAndDebugCommandsActOnTheHost()
    {
        Game.Host();
        Game.Run("time");
        Assert.True(Game.Logged(TimeManager.Instance.GetCurrentGameTime().ToString()));
        Game.Run("freezetime");
        float frozen = TimeManager.Instance.GetCurrentGameTime().DayPercentage;
        // A condition that is always false just steps the game for the full 2 seconds.
        Game.StepUntil(() => false, 2);
        // After 2 seconds of stepping, a frozen clock must still match to 3 decimal places.
        Assert.Equal(frozen, TimeManager.Instance.GetCurrentGameTime().DayPercentage, 3);
        Game.Run("count");
        Assert.True(Game.Logged("Usage: count <partialname>"));

        Game.Run("disableui 1");
        Assert.True(CanvasSettings.DisableUI);
        Game.Run("disableui 0");
        Assert.False(CanvasSettings.DisableUI);
        Game.Run("itemlist");
        Assert.True(Game.Logged("Must be client connected to a server."));
        Game.Run("lodbudget 5");
        Assert.True(Game.Logged("Couldn't set LOD budget"));
    }

    // Diagnostic commands.
    [Fact]
    public void DiagnosticCommandsReport()
    {
        Game.Start();
        Game.Run("checkid");
        Assert.Equal("True", Game.Log.Last());
        Game.Run("dumploadbalancer");
        Assert.True(Game.Logged("You need to enable Monitoring Performance"));
        Game.Run("monitorloadbalancer 1");
        // The monitoring needs some stepped time to gather data before the dump has a cycle rate
        // to report.
        Game.StepUntil(() => false, 3);
        Game.Run("dumploadbalancer");
        Assert.True(Game.Logged("Cycle rate: "));
        Game.Run("countframes");
        Assert.True(Game.StepUntil(() => Game.Logged("FPS: "), 3));
        Game.Run("unloadassets");
        Assert.True(Game.Logged("Unloaded assets, current Mono memory allocated: "));
        PlayerPrefs.SetString("A3 Key", "x");
        Game.Run("deletepreference A3 Key");
        Assert.True(Game.Logged("Deleted key with name 'A3 Key'"));
        Game.Run("deletepreference A3 Key");
        // The first call removed the key, so the second one reports it missing.
        Assert.True(Game.Logged("No key with name 'A3 Key' found!"));
    }

    // changelevel reloads the level; quit cancels a running save, saves the persistent variables and quits.
    [Fact]
    public void ChangeLevelAndShutdownOfAServer()
    {
        string variables = Path.Combine(Application.dataPath, "../serverVariables.txt");
        // Deleting the file first means its existence at the end proves that the quit wrote it.
        File.Delete(variables);
        GameManager game = Game.Host();
        Game.Run("changelevel DiemensLand");
        // One "Ready -> Hosting" line comes from the first host and one from the level reload, so
        // a count of 2 means the reload finished.
        Assert.True(Game.StepUntil(() => Game.Log.Count(l => l.Contains("Game state Ready -> Hosting")) == 2));
        Assert.Equal("DiemensLand", game.ServerConfig.Map);
        Assert.False(Game.Logged("Exception"));
        // The save is started without waiting for it, so quit finds it still running and cancels
        // it.
        Game.Run("saveserver a3shutdown");
        Game.Run("quit");
        Assert.True(Game.StepUntil(() => PlayerLoop.quitRequested, 10));
        Assert.True(Game.Logged("Cancelled currently processing save."));
        Assert.True(File.Exists(variables));
        Assert.False(Game.Logged("Failed to save Server Persistent Variables"));
    }
}
