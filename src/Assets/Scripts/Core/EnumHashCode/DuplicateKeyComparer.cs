/*
 * Orders float-keyed pairs by descending key: a smaller x key returns 1, and equal keys return 0.
 */
using System.Collections.Generic;


public class DuplicateKeyComparer : IComparer<KeyValuePair<float, ITrackedObject>>
{
	public int Compare(KeyValuePair<float, ITrackedObject> x, KeyValuePair<float, ITrackedObject> y)
	{
		if (x.Key < y.Key)
		{
			return 1;
		}
		else if (x.Key > y.Key)
		{
			return -1;
		}

		return 0;
	}
}
