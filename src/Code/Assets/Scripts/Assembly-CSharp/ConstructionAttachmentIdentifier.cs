/*
 * Identifies a construction attachment by prefab, placement mode, size and material keys, plus a
 * Priority. The BitStream constructor and Serialise read and write the four keys in the same
 * order. Equals, GetHashCode and ToString use only those four keys.
 */
using System;
using uLink;

[Serializable]
public class ConstructionAttachmentIdentifier
{
    public string PrefabKey = string.Empty;

    public string PlacementMode = string.Empty;

    public string SizeKey = string.Empty;

    public string MaterialKey = string.Empty;

    public int Priority;

    public ConstructionAttachmentIdentifier()
    {
    }

    public ConstructionAttachmentIdentifier(string prefabKey, string placementMode, string sizeKey, string materialKey, int priority)
    {
        PrefabKey = prefabKey;
        PlacementMode = placementMode;
        SizeKey = sizeKey;
        MaterialKey = materialKey;
        Priority = priority;
    }

    /// <summary>
    /// Priority is not part of the stream, so an instance read here keeps Priority 0.
    /// </summary>
    public ConstructionAttachmentIdentifier(BitStream stream)
    {
        PrefabKey = stream.ReadString();
        PlacementMode = stream.ReadString();
        SizeKey = stream.ReadString();
        MaterialKey = stream.ReadString();
    }

    public void Serialise(BitStream stream)
    {
        stream.WriteString(PrefabKey);
        stream.WriteString(PlacementMode);
        stream.WriteString(SizeKey);
        stream.WriteString(MaterialKey);
    }

    /// <summary>
    /// Two identifiers that differ only in Priority are equal. Keys are compared with ordinal
    /// string equality.
    /// </summary>
    public override bool Equals(object obj)
    {
        ConstructionAttachmentIdentifier other = obj as ConstructionAttachmentIdentifier;
        return other != null
            && PrefabKey == other.PrefabKey
            && PlacementMode == other.PlacementMode
            && SizeKey == other.SizeKey
            && MaterialKey == other.MaterialKey;
    }

    /// <summary>
    /// Folds the four key hashes with multiplier 31, treating null as empty, so equal identifiers
    /// hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return ((((PrefabKey ?? string.Empty).GetHashCode() * 31 + (PlacementMode ?? string.Empty).GetHashCode()) * 31
            + (SizeKey ?? string.Empty).GetHashCode()) * 31) + (MaterialKey ?? string.Empty).GetHashCode();
    }

    /// <summary>
    /// Keys Wall, Snap, Small and Wood print as Wall/Snap/Small/Wood.
    /// </summary>
    public override string ToString()
    {
        return string.Format("{0}/{1}/{2}/{3}", PrefabKey, PlacementMode, SizeKey, MaterialKey);
    }
}
