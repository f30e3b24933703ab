/// <summary>
/// Item rarity tiers, valued from Common = 0 up to Unique = 4.
/// </summary>
public enum EItemRarity
{
    Common,
    Uncommon,
    Rare,
    Legendary,
    Unique
}
