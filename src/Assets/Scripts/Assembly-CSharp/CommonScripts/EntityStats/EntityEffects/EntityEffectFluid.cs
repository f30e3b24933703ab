/*
 * Describes one change to a fluid stat of an EntityStats target, and can undo it. Apply finds the
 * target's fluid effect of the stored type and acts by modifier type: it registers a keyed entry
 * (continuous effect, impact multiplier, impact offset or equilibrium), adds a weighted amount, or
 * saves the current value and sets a new one. Remove finds the effect the same way and undoes each
 * case: it removes the keyed entry, adds back the negated amount, or restores the saved value.
 * GetDescriptionString builds localized text from the type's description attribute and a format
 * chosen per modifier type.
 */
using UnityEngine;

public class EntityEffectFluid : IEntityEffect
{
	private readonly EEntityEffectFluidModifierType _modifierType;

	private readonly EEntityFluidEffectType _effectType;

	/// <summary>
	/// _amount is the base figure, and Apply scales it by weight. _amount2 is only used as the rate
	/// argument for Equalibrium.
	/// </summary>
	private float _amount;

	private float _amount2;

	private readonly bool _applyNegative;

	private readonly bool _applyPositive;

	private bool _compounding;

	private readonly bool _descriptionHideValue;

	/// <summary>
	/// Min and max only reach the impact multiplier registration; the other modifier types ignore
	/// them.
	/// </summary>
	private readonly float _targetMaxValue;

	private readonly float _targetMinValue;

	/// <summary>
	/// Key for the keyed modifiers; when it is null, the instance itself is the key. Apply and
	/// Remove must see the same key, or Remove leaves the registered entry in place.
	/// </summary>
	public object SourceKey;

	/// <summary>
	/// When set, this replaces the source data passed to Apply; Remove always uses the source data
	/// it is given.
	/// </summary>
	public EntityEffectSourceData OveriddenSourceData;

	public EntityEffectFluid(EEntityFluidEffectType effectType, EEntityEffectFluidModifierType modifierType, float amount, float amount2 = 0f, bool compounding = false, bool applyPositive = true, bool applyNegative = true, float minValue = float.MinValue, float maxValue = float.MaxValue, bool descriptionLookAtOnly = false, bool descriptionHideValue = false, bool inPPS = true)
	{
		_effectType = effectType;
		_modifierType = modifierType;
		_amount = amount;
		_amount2 = amount2;
		_compounding = compounding;
		_applyPositive = applyPositive;
		_applyNegative = applyNegative;
		_targetMaxValue = maxValue;
		_targetMinValue = minValue;
		_descriptionHideValue = descriptionHideValue;
	}

	public EntityEffectFluid OverrideSourceData(EntityEffectSourceData data)
	{
		OveriddenSourceData = data;
		return this;
	}

	public void SetAmount(float amount)
	{
		_amount = amount;
	}

	public void SetAmount2(float amount2)
	{
		_amount2 = amount2;
	}

	public void SetCompounding(bool compounding)
	{
		_compounding = compounding;
	}

	public EEntityEffectFluidModifierType GetModifierType()
	{
		return _modifierType;
	}

	public EEntityFluidEffectType GetEffectType()
	{
		return _effectType;
	}

	public void Apply(EntityStats target, EntityEffectSourceData sourceData, EHitboxItem hitbox = EHitboxItem.None, float weight = 1f)
	{
		IEntityFluidEffect entityFluidEffect;
		// Only the add-value types look for a per-hitbox effect, and they fall back to the
		// entity-wide one when the hitbox has none.
		if (hitbox != EHitboxItem.None && (_modifierType == EEntityEffectFluidModifierType.AddValuePure || _modifierType == EEntityEffectFluidModifierType.AddValueWithMods))
		{
			IEntityFluidEffect fluidEffectForHitbox = target.GetFluidEffectForHitbox(_effectType, hitbox);
			entityFluidEffect = fluidEffectForHitbox ?? target.GetFluidEffect(_effectType);
		}
		else
		{
			IEntityFluidEffect fluidEffectForHitbox = target.GetFluidEffect(_effectType);
			entityFluidEffect = fluidEffectForHitbox;
		}
		IEntityFluidEffect entityFluidEffect2 = entityFluidEffect;
		// The source data records the unweighted amount, even though the amount applied below is
		// scaled by weight.
		sourceData = OveriddenSourceData ?? sourceData;
		if (sourceData != null)
		{
			sourceData.Value = _amount;
		}
		// If the target has no fluid effect of this type, Apply does nothing.
		if (entityFluidEffect2 != null)
		{
			switch (_modifierType)
			{
			case EEntityEffectFluidModifierType.Continuous:
				// Weight scales the amount: amount 10 with weight 0.5 registers 5.
				entityFluidEffect2.AddContinuousEffect(SourceKey ?? ((object)this), _amount * weight);
				break;
			case EEntityEffectFluidModifierType.ImpactMultiplier:
				entityFluidEffect2.AddImpactMultiplier(SourceKey ?? ((object)this), _amount * weight, _compounding, _applyNegative, _applyPositive, _targetMinValue, _targetMaxValue);
				break;
			case EEntityEffectFluidModifierType.ImpactOffset:
				entityFluidEffect2.AddImpactOffset(SourceKey ?? ((object)this), _amount * weight);
				break;
			case EEntityEffectFluidModifierType.AddValuePure:
				// The two flags tell the target whether to run its impact multipliers and offsets
				// on the amount; Pure skips both.
				entityFluidEffect2.AddValue(_amount * weight, sourceData, false, false);
				break;
			case EEntityEffectFluidModifierType.AddValueWithMods:
				entityFluidEffect2.AddValue(_amount * weight, sourceData, true, true);
				break;
			case EEntityEffectFluidModifierType.SetValuePure:
				// The current value is saved first so that Remove can restore it with PopValue.
				entityFluidEffect2.PushValue();
				entityFluidEffect2.SetValue(_amount * weight, null);
				break;
			case EEntityEffectFluidModifierType.Equalibrium:
				entityFluidEffect2.AddEqualibrium(SourceKey ?? ((object)this), _amount * weight, _amount2);
				break;
			}
		}
	}

	public void Remove(EntityStats target, EntityEffectSourceData sourceData, EHitboxItem hitbox = EHitboxItem.None)
	{
		IEntityFluidEffect entityFluidEffect;
		// This is the same lookup as Apply with the condition inverted, so Remove reaches the same
		// effect Apply changed.
		if (hitbox == EHitboxItem.None || (_modifierType != EEntityEffectFluidModifierType.AddValuePure && _modifierType != EEntityEffectFluidModifierType.AddValueWithMods))
		{
			IEntityFluidEffect fluidEffectForHitbox = target.GetFluidEffect(_effectType);
			entityFluidEffect = fluidEffectForHitbox;
		}
		else
		{
			IEntityFluidEffect fluidEffectForHitbox = target.GetFluidEffectForHitbox(_effectType, hitbox);
			entityFluidEffect = fluidEffectForHitbox ?? target.GetFluidEffect(_effectType);
		}
		IEntityFluidEffect entityFluidEffect2 = entityFluidEffect;
		if (entityFluidEffect2 != null)
		{
			switch (_modifierType)
			{
			case EEntityEffectFluidModifierType.Continuous:
				entityFluidEffect2.RemoveContinuousEffect(SourceKey ?? ((object)this));
				break;
			case EEntityEffectFluidModifierType.ImpactMultiplier:
				entityFluidEffect2.RemoveImpactMultiplier(SourceKey ?? ((object)this));
				break;
			case EEntityEffectFluidModifierType.ImpactOffset:
				entityFluidEffect2.RemoveImpactOffset(SourceKey ?? ((object)this));
				break;
			case EEntityEffectFluidModifierType.AddValuePure:
				// An add is reversed by adding the negated unweighted amount, with multipliers and
				// offsets off for both add types.
				entityFluidEffect2.AddValue(0f - _amount, sourceData, false, false);
				break;
			case EEntityEffectFluidModifierType.AddValueWithMods:
				entityFluidEffect2.AddValue(0f - _amount, sourceData, false, false);
				break;
			case EEntityEffectFluidModifierType.SetValuePure:
				entityFluidEffect2.PopValue();
				break;
			case EEntityEffectFluidModifierType.Equalibrium:
				entityFluidEffect2.RemoveEqualibrium(SourceKey ?? ((object)this));
				break;
			}
		}
	}

	public string GetDescriptionString()
	{
		FluidEffectDescriptionAttribute description = FluidEffectDescriptionAttribute.GetDescription(_effectType);
		string text = LocalizationUtilities.TryTranslation(description.DescriptionTag);
		// Gives a signed whole number such as +5, -3 or 0, or an empty string when the value is
		// hidden.
		string arg = _descriptionHideValue ? string.Empty : _amount.ToString("+#;-#;0");
		switch (_modifierType)
		{
		case EEntityEffectFluidModifierType.AddValuePure:
		{
			string format = LocalizationUtilities.TryTranslation("EntityStats/DescriptionFormats/Add Value Pure");
			return string.Format(format, arg, text);
		}
		case EEntityEffectFluidModifierType.AddValueWithMods:
		{
			string format = LocalizationUtilities.TryTranslation("EntityStats/DescriptionFormats/Default");
			return string.Format(format, arg, text);
		}
		case EEntityEffectFluidModifierType.Continuous:
		{
			string format = (description.VelocityStat ? LocalizationUtilities.TryTranslation("EntityStats/DescriptionFormats/Continuous Velocity Stat") : LocalizationUtilities.TryTranslation("EntityStats/DescriptionFormats/Default"));
			// Storage capacity always uses the default format, even when its description marks it
			// as a velocity stat.
			if (_effectType == EEntityFluidEffectType.StorageCapacity)
			{
				format = LocalizationUtilities.TryTranslation("EntityStats/DescriptionFormats/Default");
			}
			return string.Format(format, arg, text);
		}
		case EEntityEffectFluidModifierType.Equalibrium:
		{
			string format = LocalizationUtilities.TryTranslation("EntityStats/DescriptionFormats/Equalibrium");
			return string.Format(format, arg, text);
		}
		case EEntityEffectFluidModifierType.ImpactMultiplier:
		{
			// Shown as a percentage: -0.25 gives "25" with the debuff format, and 0.05 gives "05"
			// with the buff format.
			string arg2 = Mathf.Abs(_amount * 100f).ToString("00");
			string format = ((!(_amount < 0f)) ? LocalizationUtilities.TryTranslation("EntityStats/DescriptionFormats/Impact Multiplier Buff") : LocalizationUtilities.TryTranslation("EntityStats/DescriptionFormats/Impact Multiplier Debuff"));
			return string.Format(format, arg2, text);
		}
		case EEntityEffectFluidModifierType.ImpactOffset:
		{
			string format = LocalizationUtilities.TryTranslation("EntityStats/DescriptionFormats/Impact Offset");
			return string.Format(format, arg, text);
		}
		case EEntityEffectFluidModifierType.SetValuePure:
		{
			string format = LocalizationUtilities.TryTranslation("EntityStats/DescriptionFormats/Set Value Pure");
			return string.Format(format, arg, text);
		}
		default:
			return string.Empty;
		}
	}

	public void SetSourceKey(object state)
	{
		SourceKey = state;
	}

	public void Apply(EntityStats target, EHitboxItem hitbox = EHitboxItem.None, float weight = 1f)
	{
		// Unlike the binary-effect classes, this overload forwards the caller's weight.
		Apply(target, EntityEffectSourceData.None, hitbox, weight);
	}

	public void Remove(EntityStats target, EHitboxItem hitbox = EHitboxItem.None)
	{
		Remove(target, EntityEffectSourceData.None, hitbox);
	}

	public float GetValue()
	{
		return _amount;
	}
}
