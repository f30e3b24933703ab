/*
 * BitStream extension methods for two wire formats. An item baseline is its class key string, then
 * static state, then dynamic state, and readers must keep that order. An item instance is a ushort
 * item id, a byte stack size and the AuxData byte, four bytes in all.
 */
using uLink;
using Assets.Scripts.Core;

public static class ItemSerializer
{
    public static void WriteItemBaseline(this BitStream bitStream, IItem item)
    {
        // The class key is the assembly-qualified type name. The reader uses it to build an empty
        // instance of the same class before filling it.
        bitStream.WriteItemClassKey(item);
        item.WriteToStream(bitStream, EItemStateType.Static);
        item.WriteToStream(bitStream, EItemStateType.Dynamic);
    }

    public static IItem ReadItemBaseline(this BitStream bitStream)
    {
        var item = bitStream.ReadItemClassKey<IItem>();
        item.ReadFromStream(bitStream, EItemStateType.Static);
        item.ReadFromStream(bitStream, EItemStateType.Dynamic);
        return item;
    }

    public static void WriteItemInstance(this BitStream bitStream, ItemInstance item)
    {
        // Write the item ID from the item
        bitStream.WriteUInt16((ushort) item.Item.ItemId);

        // Write the stack size
        bitStream.WriteByte((byte) item.StackSize);

        bitStream.WriteByte(item.AuxData);
    }

    public static ItemInstance ReadItemInstance(this BitStream bitStream)
    {
        // Read the item id
        var itemId = bitStream.ReadUInt16();

        // Then the stack size
        var stackSize = bitStream.ReadByte();

        // A pooled instance is reused; SetData resets its count, its item and its transition
        // timers.
        var itemInstance = Singleton<ClassInstancePool>.Instance.GetNewInstance<ItemInstance>();
        itemInstance.SetData(Singleton<GlobalItemManager>.Instance.GetItem(itemId), stackSize);
        // AuxData is read last to match the write order.
        itemInstance.AuxData = bitStream.ReadByte();
        return itemInstance;
    }

    private static void WriteItemClassKey(this BitStream bitStream, IItem item)
    {
        bitStream.WriteString(InstanceFactory.GetBinding(item.GetType()));
    }

    private static T ReadItemClassKey<T>(this BitStream bitStream) where T : class
    {
        return InstanceFactory.CreateInstance<T>(bitStream.ReadString());
    }
}
