/*
 * Entity effect applied or removed on EntityStats, with and without source data; hitbox defaults
 * to None and weight to 1.
 */
using System.Runtime.InteropServices;

public interface IEntityEffect
{
	/// <summary>
	/// Optional with DefaultParameterValue gives callers the EHitboxItem.None default, the same as
	/// the other three overloads.
	/// </summary>
	void Apply(EntityStats target, [Optional] [DefaultParameterValue(EHitboxItem.None)] EHitboxItem hitbox, float weight = 1);
	void Remove(EntityStats target, [Optional] [DefaultParameterValue(EHitboxItem.None)] EHitboxItem hitbox);
	void Apply(EntityStats target, EntityEffectSourceData sourceData, [Optional] [DefaultParameterValue(EHitboxItem.None)] EHitboxItem hitbox, float weight = 1f);
	void Remove(EntityStats target, EntityEffectSourceData sourceData, [Optional] [DefaultParameterValue(EHitboxItem.None)] EHitboxItem hitbox);
	string GetDescriptionString();
	void SetSourceKey(object state);
}
