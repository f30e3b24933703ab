/*
 * Compares ESlotType values with == and returns the integer value of each as its hash.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;

public class ESlotTypeComparer : IEqualityComparer<ESlotType>
{
	public bool Equals(ESlotType x, ESlotType y)
	{
		return x == y;
	}

	public int GetHashCode(ESlotType obj)
	{
		return (int)obj;
	}
}
