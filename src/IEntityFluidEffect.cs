/*
 * Fluid stat on an entity: holds a value and velocity, ticked by Think and adjusted through keyed
 * continuous effects, impact multipliers, offsets and equilibria, publishing events and syncing
 * over an owner stream.
 */
using uLink;

public interface IEntityFluidEffect : IEventPublisher
{
	string FriendlyName { get; set; }

	void Think(float deltaTime);

	/// <summary>
	/// Pairs with RemoveContinuousEffect through the same source key object.
	/// </summary>
	void AddContinuousEffect(object sourceKey, float amountPerSecond);

	bool RemoveContinuousEffect(object sourceKey);

	/// <summary>
	/// Bounds default to float.MinValue and float.MaxValue, spanning the whole float range, and
	/// both sign flags default to true.
	/// </summary>
	void AddImpactMultiplier(object sourceKey, float multiplier, bool compounding, bool applyNegative = true, bool applyPosite = true, float min = float.MinValue, float max = float.MaxValue);

	bool RemoveImpactMultiplier(object sourceKey);

	void AddImpactOffset(object sourceKey, float offsetPerSecond);

	bool RemoveImpactOffset(object sourceKey);

	void AddEqualibrium(object sourceKey, float targetValue, float halfRate);

	bool RemoveEqualibrium(object sourceKey);

	float GetValue();

	void PushValue();

	void PopValue();

	void SetValue(float absoluteValue, EntityEffectSourceData sourceData = null);

	void SetVelocity(float absoluteValue);

	/// <summary>
	/// Both impact flags default to false, so callers must opt in to applying multipliers and
	/// offsets.
	/// </summary>
	float AddValue(float relativeValue, EntityEffectSourceData sourceData = null, bool applyImpactMultipliers = false, bool applyImpactOffsets = false);

	float GetVelocity();

	/// <summary>
	/// Takes the maximum before the minimum, the reverse of the usual order.
	/// </summary>
	float GetTimeToRange(float maxValue, float minValue);

	bool NeedsOwnerUpdate();

	void Reset(bool resetValue);

	float GetPercentFull();

	void WriteToOwnerStream(BitStream stream);

	void ReadFromOwnerStream(BitStream stream);

	float GetDefaultVelocity();

	EEntityFluidEffectType GetEffectType();

	float GetMaxValue();

	float GetMinValue();

	float GetRealVelocity();

	void SetType(EEntityFluidEffectType type);

	bool ResetOnRespawn { get; }

	EEntityFluidEffectType ResolveTargetType();
}
