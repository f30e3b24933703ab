/*
 * On network destruction, plays the large impact effect for Type at the object's position plus
 * Offset, transformed into local space when UseLocalOffset is set.
 */
using UnityEngine;

public class EffectOnDeath : HurtMonoBehavior
{
	public EMaterialType Type;

	public Vector3 Offset;

	public bool UseLocalOffset = true;

	private void OnNetDestroy()
	{
		Vector3 position = base.transform.position + (UseLocalOffset ? base.transform.TransformVector(Offset) : Offset);
		EffectManager.PlayLargeEffect(position, Vector3.up, Type);
	}
}
