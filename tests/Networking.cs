using System.Linq;
using UnityEngine;
using Xunit;

public class NetworkingTests
{
    [Fact]
    public void PlayerClientConnectsToHostAndLoads()
    {
        GameManager game = Game.Host();
        Assert.Equal(EGameState.Hosting, game.GameState);
        using (PlayerProcess client = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + game.ServerConfig.Port))
        {
            Assert.True(Game.StepUntil(() => game.GetSessions().Values.Any(s => s.IsLoaded), 60));
        }
    }
}
