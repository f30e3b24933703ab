/*
 * Compares ECharacterMeshAttachment values with == and returns the integer value of each as its
 * hash.
 */
using System.Collections.Generic;

public class EECharacterMeshAttachmentComparer : IEqualityComparer<ECharacterMeshAttachment>
{
	public bool Equals(ECharacterMeshAttachment x, ECharacterMeshAttachment y)
	{
		return x == y;
	}

	public int GetHashCode(ECharacterMeshAttachment obj)
	{
		return (int)obj;
	}
}
