using UnityEngine;
using Xunit;

// A4: the stats of a player that a real client (Player process) spawns on a server hosted here.
public class A4_Stats
{
    public static PlayerStatManager Join(out PlayerProcess client)
    {
        GameManager game = Game.Host();
        client = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + game.ServerConfig.Port);
        PlayerStatManager player = null;
        Assert.True(Game.StepUntil(() => (player = Object.FindObjectOfType<PlayerStatManager>()) != null, 60), "no player spawned");
        Game.Step(5);
        return player;
    }

    private static float Value(PlayerStatManager player, EEntityFluidEffectType type)
    {
        return player.Stats.GetFluidEffect(type).GetValue();
    }

    private static void Apply(PlayerStatManager player, IEntityEffect effect)
    {
        effect.Apply(player.Stats, EHitboxItem.None, 1f);
    }

    [Fact]
    public void PlayerStatsTickThroughTheLoadBalancer()
    {
        PlayerProcess client;
        PlayerStatManager player = Join(out client);
        using (client)
        {
            float nutrition = Value(player, EEntityFluidEffectType.Nutrition);
            Assert.True(Game.StepUntil(() => Value(player, EEntityFluidEffectType.TimeAlive) >= 2f, 20));
            Assert.True(Value(player, EEntityFluidEffectType.Nutrition) < nutrition);
            // the Hungerbar derivative follows 100 - Nutrition
            Assert.Equal(100f - Value(player, EEntityFluidEffectType.Nutrition), Value(player, EEntityFluidEffectType.Hungerbar), 0);
        }
    }

    [Fact]
    public void DamageToDeathDropsTheLootAndRespawns()
    {
        PlayerProcess client;
        PlayerStatManager player = Join(out client);
        using (client)
        {
            Game.Run("playerlootmode 3");
            GlobalItemManager.Instance.GiveItem(EItemCode.Arrow, 5, player.Storage);
            Assert.Equal(5, player.Storage.CountItem((int)EItemCode.Arrow));
            Apply(player, new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValuePure, -150f));
            Assert.True(Game.StepUntil(() => player.Dead, 10));
            Assert.Contains(Object.FindObjectsOfType<Inventory>(), i => i != player.Storage && i.CountItem((int)EItemCode.Arrow) == 5);
            Assert.Equal(0, player.Storage.CountItem((int)EItemCode.Arrow));
            Game.Step(20);
            Assert.True(player.transform.position.y < -4000f);
            // RespawnTime starts at 10 s
            Assert.True(Game.StepUntil(() => !player.Dead, 30));
            Assert.Equal(100f, Value(player, EEntityFluidEffectType.Health));
            Assert.True(player.transform.position.y > -4000f);
        }
    }

    [Fact]
    public void BinaryEffectsStackAndExpire()
    {
        PlayerProcess client;
        PlayerStatManager player = Join(out client);
        using (client)
        {
            var timed = EEntityBinaryEffectType.Idgaf;
            Apply(player, new EntityEffectAddBinaryEffect(timed, new AppliedEntityBinaryEffect("S_Holy02", "Test").AutoExpire(1f)));
            Apply(player, new EntityEffectAddBinaryEffect(timed, new AppliedEntityBinaryEffect("S_Holy02", "Test").AutoExpire(3f)));
            Assert.True(player.Stats.HasBinaryEffect(timed));
            var clock = System.Diagnostics.Stopwatch.StartNew();
            Assert.True(Game.StepUntil(() => !player.Stats.HasBinaryEffect(timed), 10));
            // stacking a longer expiry keeps the longer one
            Assert.True(clock.Elapsed.TotalSeconds > 2);

            // untimed effects are counted: each application needs its own removal
            var slow = new AppliedEntityBinaryEffect("S_Holy02", "Slow").AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Pace, EEntityEffectFluidModifierType.ImpactMultiplier, -0.5f));
            var add = new EntityEffectAddBinaryEffect(EEntityBinaryEffectType.Wet, slow);
            Apply(player, add);
            Apply(player, add);
            add.Remove(player.Stats, EHitboxItem.None);
            Assert.True(player.Stats.HasBinaryEffect(EEntityBinaryEffectType.Wet));
            add.Remove(player.Stats, EHitboxItem.None);
            Assert.False(player.Stats.HasBinaryEffect(EEntityBinaryEffectType.Wet));
        }
    }

    [Fact]
    public void ThresholdTriggersApplyAndRemoveSymptoms()
    {
        PlayerProcess client;
        PlayerStatManager player = Join(out client);
        using (client)
        {
            Apply(player, new EntityEffectFluid(EEntityFluidEffectType.Radiation, EEntityEffectFluidModifierType.AddValuePure, 70f));
            Assert.True(Game.StepUntil(() => player.Stats.HasBinaryEffect(EEntityBinaryEffectType.Irradiated), 10));
            // the repeated damage every 5 s while irradiated
            Assert.True(Game.StepUntil(() => Value(player, EEntityFluidEffectType.Health) < 100f, 10));
            // Radiation decays at 1.5/s: below 60 the mirrored end event removes the symptom
            Assert.True(Game.StepUntil(() => !player.Stats.HasBinaryEffect(EEntityBinaryEffectType.Irradiated), 10));
            Assert.True(Value(player, EEntityFluidEffectType.Radiation) < 60f);
        }
    }
}
