/// <summary>
/// Character mesh body parts, valued from Head = 0 in declaration order.
/// </summary>
public enum ECharacterMeshBodyPart
{
    Head,
    Beard,
    Torso,
    Hands,
    LongLegs,
    LowFeet
}
