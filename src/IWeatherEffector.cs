/// <summary>
/// Weather effector that adds, removes and reweights biome-affected objects, reports weight at a
/// position and local wind, and supplies additive, multiplicative and override aesthetic frames,
/// each taking a frame by ref and returning one.
/// </summary>
public interface IWeatherEffector
{
	EnvironmentEffectsFrame GetAdditiveAestheticEffector(ref EnvironmentEffectsFrame effector);
	EnvironmentEffectsFrame GetMultiplicativeAestheticEffector(ref EnvironmentEffectsFrame effector);

	void UpdateWeights(IBiomeAffectedObject affectedObject, float weight, float time);
	void AddAffectedObject(IBiomeAffectedObject affectedObject, float weight, float time);
	void RemoveAffectedObject(IBiomeAffectedObject affectedObject);

	BiomeConfiguration GetConfiguration();
	float GetWeight(UnityEngine.Vector3 position);

	EnvironmentEffectsFrame GetOverrideEffector(ref EnvironmentEffectsFrame _temporaryEffector);

	UnityEngine.Vector3 LocalWind { get; }
}
