/// <summary>
/// Units for a resource amount; Units, value 0, is the default.
/// </summary>
public enum EResourceUnit
{
    Units,
    Grams,
    Kilograms
}
