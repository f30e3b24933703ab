/// <summary>
/// A melee tool that, on the server, reads how full a hit target's mine health is, or failing that
/// its wood health, and sends that value to the wielder as a five-second charge timer. When the
/// owner unequips it, the shared charge indicator is hidden before the base melee unequip runs.
/// </summary>
public class ResourceMiningItem : MeleeWeaponItem
{
    public ResourceMiningItem(int itemId, string nameKey, string iconName)
      : base(itemId, nameKey, iconName)
    {
      OnStatsHit.AddListener(StatsHit);
    }

    private void StatsHit(EntityStats stats, EquippedHandlerBase handler)
    {
      if(uLink.Network.isServer)
      {
        // Mine health is checked first, so a target that has both reports only its mine health.
        var mineEffect = stats.GetFluidEffect(stats.ResolveType(EEntityFluidEffectType.MineHealth));
        if(mineEffect != null)
        {
          var percent = mineEffect.GetPercentFull();
          handler.AddEquipNetworkEvent(new NetworkEventSetChargeTimer { Timeout = 5,  Value = percent }, true);
          return;
        }

        var woodEffect = stats.GetFluidEffect(stats.ResolveType(EEntityFluidEffectType.WoodHealth));
        if (woodEffect != null)
        {
          var percent = woodEffect.GetPercentFull();
          handler.AddEquipNetworkEvent(new NetworkEventSetChargeTimer { Timeout = 5, Value = percent }, true);
        }
      }
    }

    protected override void UnEquipOwner(EquippedHandlerOwner player, MeleeWeaponEquippedState state, bool gearSlot = false)
    {
      Singleton<ThrowChargeIndicator>.Instance.SetActive(false);
      base.UnEquipOwner(player, state, gearSlot);
    }
}
