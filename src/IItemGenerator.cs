/// <summary>
/// Generates an item from a double random value, with name, modifiers and display item.
/// </summary>
public interface IItemGenerator
{
	ItemInstance GenerateItem(double random);
	string GetName();
	string GetModifiers();
	ItemInstance GetDisplayItem();
}
