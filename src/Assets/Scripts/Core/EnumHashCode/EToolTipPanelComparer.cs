/*
 * Equality comparer for EToolTipPanel that uses == and hashes each panel as its integer.
 */
using System.Collections.Generic;


public class EToolTipPanelComparer : IEqualityComparer<EToolTipPanel>
{
	public bool Equals(EToolTipPanel x, EToolTipPanel y)
	{
		return x == y;
	}
	public int GetHashCode(EToolTipPanel obj)
	{
		return (int)obj;
	}
}
