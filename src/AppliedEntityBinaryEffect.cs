/*
 * Defines a switchable effect that is built by chaining calls: AddEffect, AutoExpire,
 * SetResetOnRespawn and the key setters each return the same object. ApplyEffect applies every
 * contained effect to the target at strength 1 with no hitbox, and Remove calls Remove on each of
 * them in the same order; neither method uses the instance argument. The owner stream carries only
 * the icon, the name and description keys, and the reset flag. The contained effects and the
 * expiry time are not sent.
 */
using System.Collections.Generic;

public class AppliedEntityBinaryEffect : IEntityBinaryEffect, IEventReciever
{
	readonly List<IEntityEffect> _effects;
	string _iconName;
	string _nameKey = "Unknown Effect";
	string _descriptionKey;
	/// <summary>
	/// -1 means no automatic expiry. BinaryEffectInstance copies this value as its starting
	/// ExpireTime and treats only positive values as timed.
	/// </summary>
	float _autoExpireTime = -1;
	bool _resetOnRespawn = true;

	public AppliedEntityBinaryEffect(string iconName, string nameKey)
	{
		_effects = new List<IEntityEffect>();
		_iconName = iconName;
		_nameKey = nameKey;
	}

	bool IEntityBinaryEffect.GetResetOnSpawn()
	{
		return _resetOnRespawn;
	}

	public AppliedEntityBinaryEffect AutoExpire(float time)
	{
		_autoExpireTime = time;
		return this;
	}

	public float GetAutoExpireTime()
	{
		return _autoExpireTime;
	}

	public AppliedEntityBinaryEffect AddEffect(IEntityEffect effect)
	{
		_effects.Add(effect);
		return this;
	}

	public AppliedEntityBinaryEffect SetNameKey(string key)
	{
		_nameKey = key;
		return this;
	}

	public AppliedEntityBinaryEffect SetDescriptionKey(string key)
	{
		_descriptionKey = key;
		return this;
	}

	public void ApplyEffect(BinaryEffectInstance instance, EntityStats target)
	{
		for (int i = 0; i < _effects.Count; i++)
		{
			_effects[i].Apply(target, EHitboxItem.None, 1f);
		}
	}

	public void Remove(BinaryEffectInstance instance, EntityStats target)
	{
		for (int i = 0; i < _effects.Count; i++)
		{
			_effects[i].Remove(target, EHitboxItem.None);
		}
	}

	public void HandleEvent(EntityEventData data)
	{
	}

	public string GetIconName()
	{
		return _iconName;
	}

	public void WriteToOwnerStream(uLink.BitStream stream)
	{
		stream.WriteString(_iconName);
		stream.WriteString(_nameKey);
		stream.WriteString(_descriptionKey);
		stream.WriteBoolean(_resetOnRespawn);
	}

	/// <summary>
	/// Must read in exactly the order WriteToOwnerStream writes: icon, name, description, reset
	/// flag.
	/// </summary>
	public void ReadFromOwnerStream(uLink.BitStream stream)
	{
		_iconName = stream.ReadString();
		_nameKey = stream.ReadString();
		_descriptionKey = stream.ReadString();
		_resetOnRespawn = stream.ReadBoolean();
	}

	public string GetNameKey()
	{
		return _nameKey;
	}

	public string GetDescriptionKey()
	{
		return _descriptionKey;
	}

	public virtual bool IsRemovable()
	{
		return true;
	}

	public EBinaryEffectCategory GetBinaryEffectCategory()
	{
		return EBinaryEffectCategory.Applied;
	}

	public AppliedEntityBinaryEffect SetResetOnRespawn(bool resetOnRespawn)
	{
		_resetOnRespawn = resetOnRespawn;
		return this;
	}
}
