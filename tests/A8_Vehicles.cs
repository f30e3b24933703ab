using System.Linq;
using UnityEngine;
using Xunit;

public class A8_Vehicles
{
    private static GameObject SpawnVehicle()
    {
        return HNetworkManager.Instance.NetInstantiate("Roach", Vector3.zero, Quaternion.identity, GameManager.GetSceneTime());
    }

    [Fact]
    public void StockVehiclesFitsPartsWhoseStatsReachTheVehicle()
    {
        Game.Host();
        GameObject roach = SpawnVehicle();
        Assert.NotNull(roach);
        var inventory = roach.GetComponent<RestrictedInventory>();
        Assert.All(inventory.Restrictions, r => Assert.Null(inventory.Items[r.SlotNumber]));

        Game.Run("stockvehicles");
        Assert.All(inventory.Restrictions, r => Assert.True(inventory.Items[r.SlotNumber].Item.IsSlotType(r.SlotType)));

        var stats = roach.GetComponent<EntityStats>();
        Assert.True(Game.StepUntil(() => stats.GetFluidEffect(EEntityFluidEffectType.EnginePower).GetValue() > 0, 10));
        Assert.True(((IVehicleController)roach.GetComponent<VehicleController4Wheel>()).IsKittedOut());
        Assert.True(Game.StepUntil(() => roach.GetComponent<Rigidbody>().mass > 1, 10));
    }

    [Fact]
    public void VehicleDecayTimeSetsTheServerConfigOrExplains()
    {
        GameManager game = Game.Start();
        Game.Run("vehicledecaytime 60");
        Assert.Equal(60f, game.ServerConfig.VehicleDecayTime);
        Game.Run("vehicledecaytime");
        Assert.True(Game.Logged("you must enter: vehicledecaytime <seconds>"));
        Assert.Equal(60f, game.ServerConfig.VehicleDecayTime);
    }

    [Fact]
    public void DestroyedVehicleDropsItsPartsAndIsRemoved()
    {
        Game.Host();
        GameObject roach = SpawnVehicle();
        Game.Run("stockvehicles");
        var stats = roach.GetComponent<EntityStats>();
        stats.GetFluidEffect(EEntityFluidEffectType.Damage).AddValue(-100000f, new EntityEffectSourceData(), false, false);
        Assert.True(Game.StepUntil(() => roach == null || !roach.activeInHierarchy, 10));
        Assert.Contains(Object.FindObjectsOfType<Inventory>(), i => i.GetComponent<VehicleControllerBase>() == null && i.Items.Any(x => x != null && x.Item.IsSlotType(Assets.Scripts.Core.ESlotType.RoachEngine)));
    }
}
