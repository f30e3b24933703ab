/*
 * Lets collections keyed by ECharacterMeshBodyPart compare keys with == and hash them by integer
 * value.
 */
using System.Collections.Generic;

public class ECharacterMeshBodyPartComparer : IEqualityComparer<ECharacterMeshBodyPart>
{

	public bool Equals(ECharacterMeshBodyPart x, ECharacterMeshBodyPart y) {
		return x == y;
	}

	public int GetHashCode(ECharacterMeshBodyPart obj) {
		return (int) obj;
	}

}
