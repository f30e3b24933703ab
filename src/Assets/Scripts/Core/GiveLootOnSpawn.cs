/*
 * On network instantiation, rolls the configured loot table and hands each rolled item to the
 * object's storage; objects that have no IStorable receive nothing.
 */
using Assets.Scripts.Core;

public class GiveLootOnSpawn : HurtMonoBehavior
{
    public ELootConfig LootConfig;

    protected void OnNetInstantiate()
    {
        var storable = gameObject.GetComponentByInterface<IStorable>();
        if (storable != null)
        {
            var items = LootCalculator.Instance.RollConfig(LootConfig);
            for (var i = 0; i < items.Count; i++)
            {
                storable.GiveItemServer(items[i], 0, int.MaxValue, sendEmptyReplace: false);
            }
        }

    }
}
