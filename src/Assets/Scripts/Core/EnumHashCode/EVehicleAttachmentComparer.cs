/*
 * Compares EVehicleAttachment values with == and returns the integer value of each as its hash.
 */
using System.Collections.Generic;

public class EVehicleAttachmentComparer : IEqualityComparer<EVehicleAttachment>
{
	public bool Equals(EVehicleAttachment x, EVehicleAttachment y)
	{
		return x == y;
	}

	public int GetHashCode(EVehicleAttachment obj)
	{
		return (int)obj;
	}
}
