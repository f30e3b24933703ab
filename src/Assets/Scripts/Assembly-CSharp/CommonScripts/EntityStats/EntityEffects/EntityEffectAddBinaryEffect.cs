/// <summary>
/// Applies or removes one binary effect of a fixed type on an EntityStats target. Apply adds the
/// held effect instance, and Remove clears that type. Source data, hitbox, weight and source key
/// play no part.
/// </summary>
public class EntityEffectAddBinaryEffect : IEntityEffect
{
	private readonly EEntityBinaryEffectType _effectType;

	private readonly IEntityBinaryEffect _effect;

	public EntityEffectAddBinaryEffect(EEntityBinaryEffectType effectType, IEntityBinaryEffect effect)
	{
		_effect = effect;
		_effectType = effectType;
	}

	public void Apply(EntityStats target, EntityEffectSourceData sourceData, EHitboxItem hitbox = EHitboxItem.None, float weight = 1f)
	{
		target.AddBinaryEffect(_effectType, _effect);
	}

	public void Remove(EntityStats target, EntityEffectSourceData sourceData, EHitboxItem hitbox = EHitboxItem.None)
	{
		target.RemoveBinaryEffect(_effectType);
	}

	public string GetDescriptionString()
	{
		float autoExpireTime = _effect.GetAutoExpireTime();
		// An auto-expire time of 5 makes the text end in " for 5s"; a time of zero or less adds no
		// duration.
		return "Adds " + _effectType.ToString() + " Effect" + ((autoExpireTime > 0f) ? (" for " + autoExpireTime + "s") : string.Empty);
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
