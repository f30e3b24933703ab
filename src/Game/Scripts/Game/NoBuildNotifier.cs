/// <summary>
/// Supplies an effect zone with the NoBuilding binary effect, wrapped in a symptomatic binary
/// effect with two named strings.
/// </summary>
public class NoBuildNotifier : HurtMonoBehavior, IEffectZoneBuilder
{
    public IEntityEffect GetEffect()
    {
        return new EntityEffectAddBinaryEffect(EEntityBinaryEffectType.NoBuilding, new SymptomaticEntityBinaryEffect("StatBarsNoBuild", "EntityStats/BinaryEffects/NoBuilding"));
    }
}
