/*
 * Tracks one effect applied to one target and counts the applications, so that Remove takes the
 * effect off only when the last application goes.
 */
using System;

public class BinaryEffectInstance
{
	public int AppliedCount;
	public readonly EEntityBinaryEffectType Type;
	public readonly IEntityBinaryEffect EffectDefinition;
	public readonly EntityStats Target;
	public bool HasExpired;
	public float ExpireTime = -1;
	public bool NeedsOwnerUpdate = true;

	public BinaryEffectInstance(EEntityBinaryEffectType type, EntityStats target, IEntityBinaryEffect definition)
	{
		Type = type;
		Target = target;
		EffectDefinition = definition;
		ExpireTime = definition.GetAutoExpireTime();
		HasExpired = false;
	}

	public bool Remove()
	{
		--AppliedCount;

		if (AppliedCount <= 0)
		{
			EffectDefinition.Remove(this, Target);
			HasExpired = true;
			return true;
		}

		return false;
	}

	public void Stack(IEntityBinaryEffect effect)
	{
		var autoExpireTime = effect.GetAutoExpireTime();
		// When both the current and incoming expiries are positive, the longer one wins and the
		// count is unchanged (5 and 8 give 8). Otherwise each stack adds one count, and Remove
		// must take that count off.
		if (ExpireTime > 0 && autoExpireTime > 0)
			ExpireTime = Math.Max(ExpireTime, autoExpireTime);
		else
			AppliedCount++;

		NeedsOwnerUpdate = true;
	}

	public void Apply()
	{
		EffectDefinition.ApplyEffect(this, Target);
		AppliedCount = 1;
	}

	public override string ToString()
	{
		return string.Format("{0} : {1}", Type, ExpireTime);
	}
}
