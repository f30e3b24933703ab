using System.Collections.Generic;

/// <summary>
/// Equality comparer for ECharacterMeshBodyPartItem that uses == and hashes each value as its
/// integer.
/// </summary>
public class ECharacterMeshBodyPartItemComparer : IEqualityComparer<ECharacterMeshBodyPartItem> {
	public bool Equals(ECharacterMeshBodyPartItem x, ECharacterMeshBodyPartItem y)
	{
		return x == y;
	}

	public int GetHashCode(ECharacterMeshBodyPartItem obj) {
		return (int)obj;
	}
}
