/*
 * Serializable pair of armor and volume scale, scale defaulting to 1.
 */
using System;
using HurtworldSerialization;
using uLink;
using UnityEngine;
using UnityEngine.Assertions;

[Serializable]
public class StructureProperties
{
	public float Armor;

	public float VolumeScale = 1f;
}
