/// <summary>
/// Generates a fixed item whose stack is StackSize + (int)(RandomVariance * random); for example
/// StackSize 1, variance 4 and random 0.6 give 1 + (int)2.4 = 3. The display item uses plain
/// StackSize. Until the name is cached, each getter swaps ItemId to Wood when the manager returns
/// null for it. That swap persists, so later GenerateItem calls also produce Wood.
/// </summary>
public class ItemGeneratorStatic : IItemGenerator
{
    public EItemCode ItemId;
    public int StackSize = 1;
    public int RandomVariance;
    private string _descriptiveCategory;
    private string _modifiers;
    private string _name;
    private ItemInstance _displayItem;

    public ItemInstance GenerateItem(double random)
    {
        return new ItemInstance(Singleton<GlobalItemManager>.Instance.GetItem((int) ItemId), StackSize + (int)(RandomVariance * random));
    }

    public string GetName()
    {
        if (_name == null && Singleton<GlobalItemManager>.Instance.GetItem((int) ItemId) == null)
        {
            ItemId = EItemCode.Wood;
        }
        return _name ?? (_name = Singleton<GlobalItemManager>.Instance.GetItem((int)ItemId).GetNameKey());
    }

    public string GetModifiers()
    {
        if (_name == null && Singleton<GlobalItemManager>.Instance.GetItem((int)ItemId) == null)
        {
            ItemId = EItemCode.Wood;
        }
        return _modifiers ?? (_modifiers = Singleton<GlobalItemManager>.Instance.GetItem((int)ItemId).GetEffectsString());
    }

    public ItemInstance GetDisplayItem()
    {
        if (_name == null && Singleton<GlobalItemManager>.Instance.GetItem((int)ItemId) == null)
        {
            ItemId = EItemCode.Wood;
        }
        return _displayItem ?? (_displayItem = new ItemInstance(Singleton<GlobalItemManager>.Instance.GetItem((int)ItemId), StackSize));
    }
}
