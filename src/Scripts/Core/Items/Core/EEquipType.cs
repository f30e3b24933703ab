/// <summary>
/// Marks whether an item can be equipped, with None as the default value.
/// </summary>
public enum EEquipType
{
    None,
    Equipable
}
