/*
 * Orders construction attachments by their identifiers: prefab key first, then placement mode,
 * size key and material key. Each uses ordinal string comparison, the first non-zero result
 * decides, and 0 means all four keys match.
 */
using System.Collections.Generic;

public class ConstructionAttachmentSorter : IComparer<IConstructionAttachment>
{

	public int Compare(IConstructionAttachment x, IConstructionAttachment y)
	{
		ConstructionAttachmentIdentifier xId = x.GetIdentifier();
		ConstructionAttachmentIdentifier yId = y.GetIdentifier();
		int result = string.CompareOrdinal(xId.PrefabKey, yId.PrefabKey);
		if (result != 0)
		{
			return result;
		}
		result = string.CompareOrdinal(xId.PlacementMode, yId.PlacementMode);
		if (result != 0)
		{
			return result;
		}
		result = string.CompareOrdinal(xId.SizeKey, yId.SizeKey);
		if (result != 0)
		{
			return result;
		}
		result = string.CompareOrdinal(xId.MaterialKey, yId.MaterialKey);
		if (result != 0)
		{
			return result;
		}
		return 0;
	}
}
