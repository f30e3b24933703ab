/*
 * On Apply, removes one binary effect type from an EntityStats target; source data, hitbox, weight
 * and source key play no part. Remove only logs a warning and restores nothing, so the removed
 * effect stays gone.
 */
using UnityEngine;

public class EntityEffectRemoveBinaryEffect : IEntityEffect
{
	private readonly EEntityBinaryEffectType _effectType;

	public EntityEffectRemoveBinaryEffect(EEntityBinaryEffectType effectType)
	{
		_effectType = effectType;
	}

	public void Apply(EntityStats target, EntityEffectSourceData sourceData, EHitboxItem hitbox = EHitboxItem.None, float weight = 1f)
	{
		target.RemoveBinaryEffect(_effectType);
	}

	public void Remove(EntityStats target, EntityEffectSourceData sourceData, EHitboxItem hitbox = EHitboxItem.None)
	{
		Debug.LogWarning("Removing this is meaningless");
	}

	public string GetDescriptionString()
	{
		// The enum name is used as it is, with no localization.
		return "Removes " + _effectType;
	}

	public void SetSourceKey(object state)
	{
	}

	public void Apply(EntityStats target, EHitboxItem hitbox = EHitboxItem.None, float weight = 1f)
	{
		Apply(target, EntityEffectSourceData.None, hitbox, 1f);
	}

	public void Remove(EntityStats target, EHitboxItem hitbox = EHitboxItem.None)
	{
		Remove(target, EntityEffectSourceData.None, hitbox);
	}
}
