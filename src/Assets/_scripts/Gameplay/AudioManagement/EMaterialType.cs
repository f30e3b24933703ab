/// <summary>
/// Surface materials, ranging from dirt and grass to flesh.
/// </summary>
public enum EMaterialType
{
    Dirt,
    Grass,
    Rock,
    Wood,
    Snow,
    Flesh
}
