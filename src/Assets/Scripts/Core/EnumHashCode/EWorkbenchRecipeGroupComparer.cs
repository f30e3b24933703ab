/*
 * Compares EWorkbenchRecipeGroup values with == and returns the integer value of each as its hash.
 */
using System.Collections.Generic;

public class EWorkbenchRecipeGroupComparer : IEqualityComparer<EWorkbenchRecipeGroup>
{
	public bool Equals(EWorkbenchRecipeGroup x, EWorkbenchRecipeGroup y)
	{
		return x == y;
	}

	public int GetHashCode(EWorkbenchRecipeGroup obj)
	{
		return (int)obj;
	}
}
