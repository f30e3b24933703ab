/*
 * Attribute holding a single integer limit, MaxPool.
 */
using System;
using UnityEngine;

public class PoolLimitAttribute : Attribute
{
	public int MaxPool;
}
