/*
 * Produces items by running a loot tree, and serves a fixed item code's name, effects text and
 * display instance, each fetched from the global item manager on first request and cached after
 * that. Generation uses this object's own RandGenerator, not the passed value.
 */
using System.Collections.Generic;
using System.Linq;

public class ItemGeneratorLootTree : IItemGenerator
{
    public LootTreeNode LootTree;
    public EItemCode DisplayItem;
    public int StackSize;
    public int RandomVariance;
    private string _descriptiveCategory;
    private string _modifiers;
    private string _name;
    private ItemInstance _displayItem;
    private RandGenerator _random;

    public ItemGeneratorLootTree()
    {
        // Each generator gets its own GUID-seeded random source, so instances created together do
        // not share a sequence.
        _random = new RandGenerator();
    }

    public ItemInstance GenerateItem(double random)
    {
        List<ItemInstance> items = new List<ItemInstance>();
        // The tree appends into the list. First() throws if the tree added nothing, so the tree
        // must always yield at least one item.
        LootTree.Execute(_random, items);
        return items.First();
    }

    public string GetName()
    {
        // The cache fills on the first call and never refreshes, so later changes to DisplayItem
        // do not show.
        return _name ?? (_name = Singleton<GlobalItemManager>.Instance.GetItem((int) DisplayItem).GetNameKey());
    }

    public string GetModifiers()
    {
        return _modifiers ?? (_modifiers = Singleton<GlobalItemManager>.Instance.GetItem((int)DisplayItem).GetEffectsString());
    }

    public ItemInstance GetDisplayItem()
    {
        return _displayItem ?? (_displayItem = new ItemInstance(Singleton<GlobalItemManager>.Instance.GetItem((int)DisplayItem), StackSize));
    }
}
