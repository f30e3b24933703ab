using UnityEngine;
using Xunit;

public class A11_Character
{
    // J239 + J241 + J243 + J244 + J10: the local player's MoveForwards button, sampled each 20 Hz network tick and sent
    // to the server ("C"), moves it; the server's owner updates ("O") keep the move (the server moved it too).
    [Fact(Skip = "in-process client: connect currently throws inside SetState(Connecting) (a game-state subscriber of the UI work in progress)")]
    public void ForwardInputMovesThePlayerOnTheServer()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager game = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));
            Vector3 start = game.FocusedPlayer.transform.position;

            Rewired.ReInput.SetButton("MoveForwards", true);
            Game.StepUntil(() => false, 2);
            Rewired.ReInput.SetButton("MoveForwards", false);
            Game.StepUntil(() => false, 2);

            Assert.True(Vector3.Distance(start, game.FocusedPlayer.transform.position) > 2f);
            Assert.True(server.WaitFor("Spawned Player", 1));
        }
    }
}
