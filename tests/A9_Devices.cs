using System.Linq;
using UnityEngine;
using Xunit;

public class A9_Devices
{
    [Fact]
    public void MinedRockDropsLootAndDiesWhenBroken()
    {
        Game.Host();
        GameObject rock = HNetworkManager.Instance.NetInstantiate("StoneNode", Vector3.zero, Quaternion.identity, GameManager.GetSceneTime());
        Assert.NotNull(rock);
        Game.Step(3);
        var stats = rock.GetComponent<EntityStats>();
        int before = Object.FindObjectsOfType<WorldItemUsableServer>().Length;
        stats.GetFluidEffect(EEntityFluidEffectType.MineHealth).AddValue(-150f, new EntityEffectSourceData { Location = Vector3.up, Normal = Vector3.up, Value = -150f }, false, false);
        Assert.True(Object.FindObjectsOfType<WorldItemUsableServer>().Length > before);

        stats.GetFluidEffect(EEntityFluidEffectType.Damage).AddValue(-100000f, new EntityEffectSourceData(), false, false);
        Assert.True(Game.StepUntil(() => rock == null || !rock.activeInHierarchy, 10));
    }

    [Fact]
    public void SleeperCommandsSetTheServerConfigOrExplain()
    {
        GameManager game = Game.Start();
        Game.Run("sleepersenabled 0");
        Game.Run("sleepernames 1");
        Assert.False(game.ServerConfig.SleepersEnabled);
        Assert.True(game.ServerConfig.SleeperNames);
        Game.Run("sleepersenabled x");
        Assert.True(Game.Logged("format is: sleepersenabled <0/1>"));
    }
}
