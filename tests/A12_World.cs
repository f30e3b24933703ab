using System.Linq;
using UnityEngine;
using Xunit;

public class A12_World
{
    private static EBiomePreset BiomeAt(Vector2 position)
    {
        var cell = new BiomeCellData();
        BiomeManager.SceneInstance.FillGenerateBiomeData(position, cell);
        return (EBiomePreset)cell.Biome[0];
    }

    // setbiome forces the biome every position reports; "setbiome" alone clears the override.
    [Fact]
    public void SetBiomeOverridesTheBiomeAPositionReports()
    {
        Game.Host();
        Game.Run("setbiome desert");
        Assert.Equal(EBiomePreset.ExtremeDesert, BiomeAt(new Vector2(1000f, 1000f)));
        Game.Run("setbiome arctic");
        Assert.Equal(EBiomePreset.Arctic, BiomeAt(new Vector2(10f, 4000f)));
        Game.Run("setbiome");
        Assert.Equal(EBiomePreset.None, BiomeManager.SceneInstance.OverridePreset);
    }

    // Once hosting, the ServerDirector takes the level's bounds and its meteor producer drops meteors inside them.
    [Fact]
    public void ServerDirectorMeteorsFallInsideThePlayableBounds()
    {
        Game.Host();
        var level = Object.FindObjectOfType<LevelRootRegister>();
        Assert.Equal(new Bounds(level.CenterOfMap, level.Size), ServerDirector.PlayableBounds);
        for (int i = 0; i < 1000 && Object.FindObjectOfType<MeteorController>() == null; i++)
        {
            PlayerLoop.Step(1f);
        }
        MeteorController meteor = Object.FindObjectOfType<MeteorController>();
        Assert.NotNull(meteor);
        Bounds flat = ServerDirector.PlayableBounds;
        flat.Expand(new Vector3(0f, 10000f, 0f));
        Assert.True(flat.Contains(meteor.transform.position));
    }
}
