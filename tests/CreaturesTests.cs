using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CreaturesTests
{
    private static T Creature<T>(string prefab) where T : Component
    {
        // Creatures are matched by name prefix, so "AI" alone finds any of them.
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name.StartsWith(prefab));
    }

    private static float Health(GameObject entity)
    {
        return entity.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health).GetValue();
    }

    // A player joins; creatures spawn only in the active cells around it, wander, perceive it, and the
    // carnivore attacks it while the herbivore flees; the AI entity managers are ticked by the network tick.
    // The player leaves: the creatures hunt no one, also those spawned after it left.
    [Fact]
    public void CreaturesSpawnNearPlayersThenAttackOrFlee()
    {
        Game.Host();
        using (PlayerProcess client = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + GameManager.Instance.ServerConfig.Port))
        {
            Assert.True(Game.StepUntil(() => UnityEngine.Object.FindObjectOfType<PlayerStatManager>() != null, 90), string.Join("\n", client.Output));
            GameObject player = UnityEngine.Object.FindObjectOfType<PlayerStatManager>().gameObject;
            // No creature exists before a player has joined.
            Assert.Null(Creature<AIEntity>("AI"));

            Assert.True(Game.StepFor(() => Creature<AIEntity>("AIBor") != null && Creature<AIEntity>("AIShigi") != null, 90));
            foreach (AIEntity creature in UnityEngine.Object.FindObjectsOfType<AIEntity>())
            {
                // Flatten drops height, so only the horizontal distance of 150 m at most is
                // checked.
                Assert.InRange(Vector3.Distance(creature.transform.position.Flatten(), player.transform.position.Flatten()), 0f, 150f);
            }

            AIControlAdapterGroundMovement bor = Creature<AIControlAdapterGroundMovement>("AIBor");
            AIControlAdapterGroundMovement shigi = Creature<AIControlAdapterGroundMovement>("AIShigi");
            float health = Health(player);
            Assert.True(Game.StepFor(() => shigi.State == EGroundMovementState.Fleeing, 180, 0.1f));
            // Either the chase state or lost health shows the attack, whichever is seen first.
            Assert.True(Game.StepFor(() => bor.State == EGroundMovementState.AttackChase || Health(player) < health, 180, 0.1f));
            // A positive entity time shows the network tick has ticked this AI manager.
            Assert.True(bor.GetComponent<NetworkEntityManagerPlayerServerAI>().EntityTime > 0);
            // the client saw them all the while (their proxies' sounds, animation inputs and attacks) without fault
            lock (client.Output) Assert.DoesNotContain(client.Output, l => l.Contains("Exception"));
        }
        // the player has left: the creatures that hunted it see no enemy, also once new creatures spawn
        Assert.True(Game.StepUntil(() => UnityEngine.Object.FindObjectOfType<PlayerStatManager>() == null, 30));
        // Counted after the player left, so the wait below needs creatures spawned with no player
        // present.
        int creatures = UnityEngine.Object.FindObjectsOfType<AIEntity>().Length;
        Assert.True(Game.StepFor(() => UnityEngine.Object.FindObjectsOfType<AIEntity>().Length > creatures, 120));
        Game.StepFor(() => false, 10);
        foreach (AIPerception perception in UnityEngine.Object.FindObjectsOfType<AIPerception>())
        {
            // No creature may still hold an enemy relationship with a live source within 40 m.
            Assert.DoesNotContain(perception.GetNearestRelationships(ERelationshipTag.Enemy, 40f).Values, r => r.Source != null);
        }
        lock (Game.Log) Assert.DoesNotContain(Game.Log, l => l.Contains("Exception"));
    }

    // A pack hunter (Tokar), a flyer (Rafaga) and a ranged hostile spawn by the director near a player: the Rafaga's aerial
    // wander aims at a point at its altitude and its adapter's flaps lift it off the ground; the hostile closes to range and its attack
    // behaviour launches its own projectile.
    [Fact]
    public void FlyerWandersAndRangedCreaturesShoot()
    {
        Game.Host();
        using (PlayerProcess client = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + GameManager.Instance.ServerConfig.Port))
        {
            Assert.True(Game.StepUntil(() => UnityEngine.Object.FindObjectOfType<PlayerStatManager>() != null, 90), string.Join("\n", client.Output));
            Assert.True(Game.StepFor(() => Creature<AIEntity>("AITokar") != null && Creature<AIEntity>("AIRafaga") != null && Creature<AIEntity>("AIRangedHostile") != null, 90));

            CharacterMotorAerialSimple rafaga = Creature<CharacterMotorAerialSimple>("AIRafaga");
            Assert.True(Game.StepFor(() => rafaga.AimTarget.y > 0.3f, 30, 0.1f));
            Assert.True(Game.StepFor(() => rafaga.CurrentAltitude > 1f, 30, 0.1f));

            // the projectiles in flight name the creature that launched them; the hostile's own projectile lands (or its time runs out) without fault
            FieldInfo owner = typeof(NetworkEntityManagerProjectileServer).GetField("_sourceEntity", BindingFlags.NonPublic | BindingFlags.Instance);
            NetworkEntityManagerProjectileServer fromHostile = null;
            Assert.True(Game.StepFor(() =>
            {
                foreach (NetworkEntityManagerProjectileServer projectile in UnityEngine.Object.FindObjectsOfType<NetworkEntityManagerProjectileServer>())
                {
                    GameObject source = owner.GetValue(projectile) as GameObject;
                    if (source != null && source.name.StartsWith("AIRangedHostile")) fromHostile = projectile;
                }
                // The cast to object skips Unity's == override, so a projectile destroyed after it
                // was recorded still counts as found.
                return (object)fromHostile != null;
            }, 500, 0.2f));
            Assert.StartsWith("RangedHostileProjectile", fromHostile.name);
            // The recorded projectile is given time to land or expire before the logs are checked.
            Game.StepFor(() => false, 12, 0.1f);
            lock (Game.Log) Assert.DoesNotContain(Game.Log, l => l.Contains("Exception"));
            lock (client.Output) Assert.DoesNotContain(client.Output, l => l.Contains("Exception"));
        }
    }

    // A hosting server quits: the spawn director leaves the activity grid before the grid is destroyed.
    [Fact]
    public void ServerQuitsCleanly()
    {
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + Game.NextPort()))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            server.Send("quit");
            Assert.True(server.WaitFor("Quitting"));
            server.WaitFor("exited", 30);
            // A short pause lets the exiting process's last lines reach the output.
            System.Threading.Thread.Sleep(500);
            // Only lines after "Quitting" are checked, so exceptions from earlier play do not
            // count.
            lock (server.Output) Assert.DoesNotContain(server.Output.Skip(server.Output.FindIndex(l => l.Contains("Quitting"))), l => l.Contains("Exception"));
        }
    }
}
