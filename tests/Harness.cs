using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

// Drives the game as the Player does: GameManager on a new GameObject, frames stepped by the test.
// A second game (server or client) runs as a real Player process.
public static class Game
{
    /// <summary>
    /// The base is 13000 + (pid % 2000) * 10, so pid 4321 starts at 16210. Each process gets ten
    /// ports before it reaches the next pid's block.
    /// </summary>
    private static int _nextPort = 13000 + Environment.ProcessId % 2000 * 10;
    public static readonly List<string> Log = new List<string>();

    static Game()
    {
        // Log is locked on every write and read, because Logged and Start touch it from the test.
        Application.logMessageReceived += (condition, stack, type) => { lock (Log) Log.Add(condition); };
    }

    public static int NextPort()
    {
        // The first port handed out is the base plus one.
        return Interlocked.Increment(ref _nextPort);
    }

    public static GameManager Start()
    {
        // Clears the static state a previous test left behind. The old connection is closed before
        // the current network is dropped.
        uLink.Network.Disconnect();
        uLink.Network.current = null;
        PlayerLoop.Reset();
        Rewired.ReInput.Reset();
        SimpleWindowManager.OnReset();
        lock (Log) Log.Clear();
        new GameObject("GameManager").AddComponent<GameManager>();
        // GameManager.Instance is read only after three frames have run.
        Step(3);
        return GameManager.Instance;
    }

    public static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++)
        {
            PlayerLoop.Step();
        }
    }

    // Frames paced at real time, as the Player runs them, so this game's clock keeps step with a Player process.
    public static bool StepUntil(Func<bool> done, double seconds = 20)
    {
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
            {
                // Gives false on timeout rather than throwing, so callers decide whether to
                // assert.
                return false;
            }
            Thread.Sleep(5);
            double now = clock.Elapsed.TotalSeconds;
            // The frame time is clamped to 1 to 100 ms. A stall longer than 0.1 s counts as 0.1,
            // so game time can fall behind real time.
            PlayerLoop.Step((float)Math.Min(0.1, Math.Max(0.001, now - last)));
            last = now;
        }
        return true;
    }

    // Simulated time in steps of dt (a game without a Player process to keep pace with), at most two real minutes.
    public static bool StepFor(Func<bool> done, float simulatedSeconds, float dt = 0.25f)
    {
        var clock = Stopwatch.StartNew();
        // Stops at whichever comes first, the simulated span or 120 real seconds. With 10 ms of
        // sleep a step, 60 simulated seconds at 0.25 take at least 2.4 s.
        for (float t = 0; t < simulatedSeconds && clock.Elapsed.TotalSeconds < 120; t += dt)
        {
            if (done())
            {
                return true;
            }
            PlayerLoop.Step(dt);
            Thread.Sleep(10);
        }
        // Checked once more, so a condition met on the last step still counts.
        return done();
    }

    // Holds a button for a while of real time.
    public static void Press(string button, float seconds = 0.3f)
    {
        Rewired.ReInput.SetButton(button, true);
        var clock = Stopwatch.StartNew();
        // The wait is capped at 10 s, so any longer hold is cut there.
        StepUntil(() => clock.Elapsed.TotalSeconds > seconds, 10);
        Rewired.ReInput.SetButton(button, false);
    }

    // Presses a button until the condition holds (at most a second a press, so that a use is not held on past it).
    public static bool Press(string button, Func<bool> done)
    {
        // At most four presses, each held up to 1 s and then waited on 2 s more while released:
        // about 12 s in all.
        for (int attempt = 0; attempt < 4; attempt++)
        {
            Rewired.ReInput.SetButton(button, true);
            bool held = StepUntil(done, 1);
            Rewired.ReInput.SetButton(button, false);
            // When the hold already met the condition, no extra wait runs.
            if (held || StepUntil(done, 2)) return true;
        }
        return false;
    }

    public static GameManager Host(string map = "DiemensLand")
    {
        GameManager game = Start();
        game.Host(NextPort(), null, map);
        StepUntil(() => game.GameState == EGameState.Hosting);
        return game;
    }

    // A server Player process with this process's Steam id as admin, and this game joined to it as a client.
    public static PlayerProcess JoinAsAdminClient(out GameManager game)
    {
        int port = NextPort();
        // The -exec commands are joined by ';'.
        PlayerProcess server = Player("-batchmode", "-nographics", "-exec", "host " + port + ";addadmin " + Steamworks.SteamUser.GetSteamID().m_SteamID);
        Xunit.Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
        // Start disconnects, so this game is built only after the server is hosting.
        GameManager joined = game = Start();
        Run("connect 127.0.0.1:" + port);
        // A ready state alone is not enough; the client must also have a focused player.
        Xunit.Assert.True(StepUntil(() => joined.GameState == EGameState.ClientReady && joined.FocusedPlayer != null, 60));
        return server;
    }

    public static bool Logged(string text)
    {
        lock (Log) return Log.Exists(l => l.Contains(text));
    }

    public static void Run(string command)
    {
        ConsoleManager.Instance.ExecuteCommand(command);
    }

    public static PlayerProcess Player(params string[] args)
    {
        return new PlayerProcess(args);
    }
}

public sealed class PlayerProcess : IDisposable
{
    private readonly Process _process;
    public readonly List<string> Output = new List<string>();

    public PlayerProcess(string[] args)
    {
        // Stdout and stderr both land in Output, so WaitFor matches lines from either.
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        foreach (string arg in args) info.ArgumentList.Add(arg);
        _process = Process.Start(info);
        _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Output) Output.Add(e.Data); };
        _process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (Output) Output.Add(e.Data); };
        // Reading starts only after both handlers are attached, so no early line is missed.
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    public bool WaitFor(string text, int seconds = 30)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            lock (Output) if (Output.Exists(l => l.Contains(text))) return true;
            // Output is checked before HasExited, so a line written just before exit still counts.
            if (_process.HasExited) return false;
            Thread.Sleep(20);
        }
        return false;
    }

    public void Send(string line)
    {
        _process.StandardInput.WriteLine(line);
    }

    public void Dispose()
    {
        // Kill(true) ends the whole process tree, not only the dotnet host.
        if (!_process.HasExited) _process.Kill(true);
        _process.Dispose();
    }
}
