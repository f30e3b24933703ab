/*
 * Plain holder that pairs a priority and cost with low and high detail objects.
 */
using UnityEngine;

public class LODData
{
	public float Priority;
	public float Cost;
	public GameObject LowLOD;
	public GameObject HighLOD;
}
