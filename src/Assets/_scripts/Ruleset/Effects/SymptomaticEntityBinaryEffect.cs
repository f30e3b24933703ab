/*
 * Bundles child effects into one binary effect. Applying it applies each child to the target with
 * no hitbox and a weight of 1, and removing it removes each child in the same order. It carries
 * icon, name-key and description-key strings, which are synced to the owner as three strings.
 * IsRemovable and GetResetOnSpawn return fixed values, it reports the Symptomatic category, and
 * HandleEvent does nothing with incoming events.
 */
using UnityEngine;
using System.Collections.Generic;



public class SymptomaticEntityBinaryEffect : IEntityBinaryEffect, IEventReciever {
    readonly List<IEntityEffect> _effects;
    string _iconName;
    string _descriptionKey;
    /// <summary>
    /// The constructor always overwrites this initial value with its nameKey argument.
    /// </summary>
    string _nameKey = "Unknown Effect";
    public SymptomaticEntityBinaryEffect(string iconName, string nameKey) {
        _effects = new List<IEntityEffect>();
        _iconName = iconName;
        _nameKey = nameKey;
    }
    public SymptomaticEntityBinaryEffect AddEffect(IEntityEffect effect)
    {
        _effects.Add(effect);
        return this;
    }
    public SymptomaticEntityBinaryEffect SetNameKey(string key)
    {
        _nameKey = key;
        return this;
    }
    public SymptomaticEntityBinaryEffect SetDescriptionKey(string key)
    {
        _descriptionKey = key;
        return this;
    }
    public void ApplyEffect(BinaryEffectInstance instance, EntityStats target)
    {
        for (int i = 0; i < _effects.Count; i++)
        {
            // The BinaryEffectInstance argument is not used; every child receives the same target,
            // no hitbox and weight 1.
            _effects[i].Apply(target, EHitboxItem.None, 1);
        }
    }

    public float GetAutoExpireTime()
    {
        return -1;
    }

    public void Remove(BinaryEffectInstance instance, EntityStats target)
    {
        for (int i = 0; i < _effects.Count; i++)
        {
            _effects[i].Remove(target,EHitboxItem.None );
        }
    }

    public void HandleEvent(EntityEventData data)
    {
        
    }

    public string GetIconName()
    {
        return _iconName;
    }


    /// <summary>
    /// The field order here must match ReadFromOwnerStream: icon, name key, then description key.
    /// </summary>
    public void WriteToOwnerStream(uLink.BitStream stream)
    {
        stream.WriteString(_iconName);
        stream.WriteString(_nameKey);
        stream.WriteString(_descriptionKey);
    }

    public void ReadFromOwnerStream(uLink.BitStream stream)
    {
        _iconName = stream.ReadString();
        _nameKey = stream.ReadString();
        _descriptionKey = stream.ReadString();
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
        return false;
    }

    public bool GetResetOnSpawn()
    {
        return true;
    }


    public EBinaryEffectCategory GetBinaryEffectCategory()
    {
        return EBinaryEffectCategory.Symptomatic;
    }
}
