/*
 * Pairs a color with a number and orders pairs by the number, ascending; comparing with anything
 * that is not a pair, null included, throws ArgumentException.
 */
using System;
using UnityEngine;

public class ColorFloatPair : IComparable
{
	public readonly Color Color;
	public readonly float Value;

	public ColorFloatPair(Color c, float v)
	{
		Color = c;
		Value = v;
	}

	public int CompareTo(object obj)
	{
		var otherCFPair = obj as ColorFloatPair;
		if (otherCFPair == null)
			throw new ArgumentException();

		if (otherCFPair.Value < Value)
			return 1;
		else if (otherCFPair.Value > Value)
			return -1;
		else
			return 0;
	}
}
