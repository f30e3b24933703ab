/*
 * Supplies EffectZone with an effect that adds a binary effect of EffectType, with the given icon,
 * name key and expiry.
 */
using Assets.Scripts.Utility;

using UnityEngine;
using uLink;

public class EffectZoneBuilderBinaryEffect : HurtMonoBehavior, IEffectZoneBuilder
{
	public EEntityBinaryEffectType EffectType = EEntityBinaryEffectType.Idgaf;

	public string IconName = "S_Holy02";
	public string NameKey = "Unknown Effect";
	/// <summary>
	/// Passed unchanged to AutoExpire.
	/// </summary>
	public float ExpireTime = -1;

	public IEntityEffect GetEffect()
	{
		return new EntityEffectAddBinaryEffect(EffectType, new AppliedEntityBinaryEffect(IconName, NameKey).AutoExpire(ExpireTime));
	}
}//EffectZoneBuilderBinaryEffect
