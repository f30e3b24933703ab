using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;

public class A10_Creatures
{
    private static bool StepFor(Func<bool> done, float simulatedSeconds, float dt = 0.25f)
    {
        var clock = Stopwatch.StartNew();
        for (float t = 0; t < simulatedSeconds && clock.Elapsed.TotalSeconds < 120; t += dt)
        {
            if (done())
            {
                return true;
            }
            PlayerLoop.Step(dt);
            System.Threading.Thread.Sleep(10);
        }
        return done();
    }

    private static T Creature<T>(string prefab) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name.StartsWith(prefab));
    }

    private static float Health(GameObject entity)
    {
        return entity.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health).GetValue();
    }

    // A player joins; creatures spawn only in the active cells around it, wander, perceive it, and the
    // carnivore attacks it while the herbivore flees; the AI entity managers are ticked by the network tick.
    [Fact]
    public void CreaturesSpawnNearPlayersThenAttackOrFlee()
    {
        Game.Host();
        using (PlayerProcess client = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + GameManager.Instance.ServerConfig.Port))
        {
            Assert.True(Game.StepUntil(() => UnityEngine.Object.FindObjectOfType<PlayerStatManager>() != null, 90), string.Join("\n", client.Output));
            GameObject player = UnityEngine.Object.FindObjectOfType<PlayerStatManager>().gameObject;
            Assert.Null(Creature<AIEntity>("AI"));

            Assert.True(StepFor(() => Creature<AIEntity>("AIBor") != null && Creature<AIEntity>("AIShigi") != null, 90));
            foreach (AIEntity creature in UnityEngine.Object.FindObjectsOfType<AIEntity>())
            {
                Assert.InRange(Vector3.Distance(creature.transform.position.Flatten(), player.transform.position.Flatten()), 0f, 150f);
            }

            AIControlAdapterGroundMovement bor = Creature<AIControlAdapterGroundMovement>("AIBor");
            AIControlAdapterGroundMovement shigi = Creature<AIControlAdapterGroundMovement>("AIShigi");
            float health = Health(player);
            Assert.True(StepFor(() => shigi.State == EGroundMovementState.Fleeing, 180, 0.1f));
            Assert.True(StepFor(() => bor.State == EGroundMovementState.AttackChase || Health(player) < health, 180, 0.1f));
            Assert.True(bor.GetComponent<NetworkEntityManagerPlayerServerAI>().EntityTime > 0);
        }
    }
}
