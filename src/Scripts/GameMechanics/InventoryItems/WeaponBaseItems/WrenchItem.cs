/*
 * Extends the melee weapon with a server-only build-permission check before effects apply, plus a
 * readout sent to the hitter after each entity hit. When RequiresAuthority is set, a hit whose
 * ownership cell has a stake applies nothing unless the hitter's identity is authorized. Targets
 * flagged AlwaysDissasembleable bypass the check, as do cells with no stake. On each hit, the
 * server sends the target's fill fraction for the primary fluid effect.
 */
using UnityEngine;

public class WrenchItem : MeleeWeaponItem
{
    private bool _requiresAuthority;
    public WrenchItem(int itemId, string nameKey, string iconName) : base(itemId, nameKey, iconName)
    {
        // StatsHit runs for each entity hit the melee base reports.
        OnStatsHit.AddListener(StatsHit);
    }

    private void StatsHit(EntityStats stats, EquippedHandlerBase handler)
    {
        if (uLink.Network.isServer)
        {
            IEntityFluidEffect effectStat = stats.GetFluidEffect(PrimaryEffectType);
            if (effectStat == null)
            {
                // Targets without the primary fluid effect send nothing.
                return;
            }
            float percent = effectStat.GetPercentFull();
            // Sends the fill fraction with a 5-second timeout to the hitter's handler.
            handler.AddEquipNetworkEvent(new NetworkEventSetChargeTimer
            {
                Timeout = 5f,
                Value = percent,
            });
        }
    }

    protected override void ApplyEffects(EquippedHandlerBase handler, EntityStats target, Vector3 hitPoint, Vector3 normal, Vector3 velocity, EHitboxItem hitbox = EHitboxItem.None, float weight = 1)
    {
        if (_requiresAuthority && uLink.Network.isServer && !target.HasBinaryEffect(EEntityBinaryEffectType.AlwaysDissasembleable))
        {
            OwnershipStakeServer stake;
            Singleton<ConstructionManager>.Instance.OwnershipCells.TryGetValue(ConstructionUtilities.GetOwnershipCell(hitPoint), out stake);
            if (stake != null)
            {
                PlayerIdentity identity = Singleton<GameManager>.Instance.GetIdentity(handler.networkView.owner);
                // A missing identity counts as unauthorized; the hitter's owner gets a
                // no-permission alert and no effects apply.
                if (identity == null || !stake.AuthorizedPlayers.Contains(identity))
                {
                    Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/No Build Permission", handler.networkView.owner);
                    return;
                }
            }
        }
        base.ApplyEffects(handler, target, hitPoint, normal, velocity, hitbox, weight);
    }

    protected override void UnEquipOwner(EquippedHandlerOwner player, MeleeWeaponEquippedState state, bool gearSlot = false)
    {
        // Hides the charge indicator before the base unequip runs.
        Singleton<ThrowChargeIndicator>.Instance.SetActive(false);
        base.UnEquipOwner(player, state, gearSlot);
    }

    public WrenchItem RequiresAuthority(bool doesRequireAuthority)
    {
        _requiresAuthority = doesRequireAuthority;
        return this;
    }
}
