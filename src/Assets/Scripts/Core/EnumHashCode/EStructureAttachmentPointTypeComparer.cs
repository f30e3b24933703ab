/*
 * Compares EStructureAttachmentPointType values with == and hashes each by its integer value.
 */
using System.Collections.Generic;

public class EStructureAttachmentPointTypeComparer : IEqualityComparer<EStructureAttachmentPointType>
{
	public bool Equals(EStructureAttachmentPointType x, EStructureAttachmentPointType y)
	{
		return x == y;
	}

	public int GetHashCode(EStructureAttachmentPointType obj)
	{
		// Members with distinct integer values never share a hash.
		return (int)obj;
	}
}
