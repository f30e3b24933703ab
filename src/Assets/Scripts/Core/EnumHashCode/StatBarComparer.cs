using System.Collections.Generic;


/// <summary>
/// Sorts StatBars by ascending Priority, then by ascending Type, and returns 0 only when both are
/// equal.
/// </summary>
public class StatBarComparer : IComparer<StatBar>
{
	public int Compare(StatBar x, StatBar y)
	{
		if (x.Priority < y.Priority)
		{
			return -1;
		}
		
		if (x.Priority > y.Priority)
		{
			return 1;
		}

		if (x.Type > y.Type)
		{
			return 1;
		}
		if (x.Type < y.Type)
		{
			return -1;
		}
		return 0;
	}
}
