/*
 * Holds named starting values for stat builders. Get scans the pairs in order and returns the
 * first match plus a fresh random offset, so repeated calls for one key can give different values.
 */
using System;
using UnityEngine;

[Serializable]
public class InitialParametersBuilder
{
	public InitParamPair[] Parameters;

	[HideInInspector]
	public EntityStatsBuilder Parent;

	public float Get(string p)
	{
		for (int i = 0; i < Parameters.Length; i++)
		{
			InitParamPair pair = Parameters[i];
			if (pair.Key == p)
				return pair.RandomisedValue;
		}

		if (Parent)
			Debug.LogWarning(string.Format("Attempted to build entity {1} initial value \"{0}\" but it has not been set!", p, Parent.name));
		else
			Debug.LogWarning(string.Format("Attempted to build entity NULL initial value \"{0}\" but it has not been set!", p));

		// A missing key returns NaN after a warning, and the warning names Parent when it is set.
		return float.NaN;
	}
}

[Serializable]
public struct InitParamPair
{
	public string Key;
	public float Value;
	public Vector2 RandomRange;
	public float RandomisedValue
	{
		get
		{
			// This is Unity's float Range, so Value 50 with range (-5, 5) yields a value from 45
			// to 55.
			return Value + UnityEngine.Random.Range(RandomRange.x, RandomRange.y);
		}
	}
}
