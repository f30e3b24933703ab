/*
 * Finds the attachment identifier stored under the four keys of a given identifier. It walks the
 * inherited nested dictionaries one tier at a time, in the order prefab key, placement mode, size
 * key, material key.
 */
using System.Collections.Generic;

public class ConstructionIdentifierMapping : TieredDictionary<string, string, string, string, ConstructionAttachmentIdentifier> // PrefabKey, PlacementMode, SizeKey, MaterialKey
{
    public ConstructionIdentifierMapping()
        : base()
    {
    }

    /// <summary>
    /// Returns the stored identifier object, not the argument, or null at the first tier that lacks
    /// its key; with keys A, B and C present but D missing, the result is null.
    /// </summary>
    public ConstructionAttachmentIdentifier Resolve(ConstructionAttachmentIdentifier currentIdentifier)
    {
        Dictionary<string, Dictionary<string, Dictionary<string, ConstructionAttachmentIdentifier>>> lvl1;

        if (!Mapping.TryGetValue(currentIdentifier.PrefabKey, out lvl1))
        {
            return null;
        }

        Dictionary<string, Dictionary<string, ConstructionAttachmentIdentifier>> lvl2;

        if (!lvl1.TryGetValue(currentIdentifier.PlacementMode, out lvl2))
        {
            return null;
        }

        Dictionary<string, ConstructionAttachmentIdentifier> lvl3;

        if (!lvl2.TryGetValue(currentIdentifier.SizeKey, out lvl3))
        {
            return null;
        }

        if (!lvl3.TryGetValue(currentIdentifier.MaterialKey, out currentIdentifier))
        {
            return null;
        }

        return currentIdentifier;
    }
}
