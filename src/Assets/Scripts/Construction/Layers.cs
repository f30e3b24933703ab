/// <summary>
/// Named layer values; only Stone is defined, as 16.
/// </summary>
public enum Layers
{
    Stone = 16
}
