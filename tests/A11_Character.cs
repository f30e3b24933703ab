using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class A11_Character
{
    // Frames at the pace of the server's clock, so that the client's ticks keep in step with it.
    private static void StepRealTime(double seconds)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Game.Step();
            Thread.Sleep(20);
        }
    }

    // J239 + J241 + J243 + J244 + J10 + J250 + J11 + J246: the server's pace event ("NE", rebuilt by InstanceFactory) sets the
    // owner's run speed (motor default 10); the local player's MoveForwards button, sampled each 20 Hz network tick and
    // sent to the server ("C"), moves it there (the server's "O" updates keep the move); while the main menu is open the
    // input is held back. Leaving the game resets the first-person arms without errors, and on rejoining the server
    // spawns the player where its server copy stopped.
    [Fact]
    public void ForwardInputMovesThePlayerOnTheServer()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager game = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));
            Assert.True(server.WaitFor("Spawned Player at (1025.0, 0.0, 1025.0)"));
            Assert.True(Game.StepUntil(() => game.FocusedPlayer.GetComponent<CharacterMotorSimple>().RunSpeed != 10f, 5));

            Rewired.ReInput.SetButton("MoveForwards", true);
            StepRealTime(0.5);
            Assert.Equal(1025f, game.FocusedPlayer.transform.position.z);
            MainMenuEvents.Instance.Resume();
            StepRealTime(3);
            Rewired.ReInput.SetButton("MoveForwards", false);
            StepRealTime(1);
            float z = game.FocusedPlayer.transform.position.z;
            Assert.InRange(z, 1026.5f, 1040f);

            int logged = Game.Log.Count;
            game.Disconnect();
            Game.Step(10);
            Assert.DoesNotContain(Game.Log.Skip(logged), l => l.Contains("Exception"));
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));
            Assert.InRange(game.FocusedPlayer.transform.position.z, z - 0.5f, z + 0.5f);
        }
    }
}
