/*
 * Holds per-attachment runtime state (health, color, default flag) that travels over a uLink
 * BitStream. Serialize and DeSerialize must keep the same order: a ushort for health, a color,
 * then a ushort.
 */
using UnityEngine;
using uLink;

public class AttachmentProperties
{
    public bool IsDefault = false;

    // HEALTH
    public ushort Health = byte.MaxValue << 8 | byte.MaxValue;    // Internal health: 0-65535 = 0-100

    // COLOR
    public Color32 Color = UnityEngine.Color.white;

    public AttachmentProperties()
    {

    }

    public AttachmentProperties(BitStream stream)
    {
        DeSerialize(stream);
    }

    public void Serialize(BitStream stream)
    {
        // HEALTH
        stream.WriteUInt16(Health);
        
        // COLOR
        stream.WriteColor(new UnityEngine.Color());

        stream.WriteUInt16(0);
    }

    public void DeSerialize(BitStream stream)
    {
        // HEALTH
        Health = stream.ReadUInt16();

        // COLOR
        stream.ReadColor();
        
        stream.ReadUInt16();

        // Only full health, 65535, marks these properties as default.
        IsDefault = Health == ushort.MaxValue;
    }
}
