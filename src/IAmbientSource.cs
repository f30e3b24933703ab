/// <summary>
/// Ambient source with weight, volume, blend type, per-tick Think and cleanup.
/// </summary>
public interface IAmbientSource
{
	float GetWeight();

	void SetWeight(float weight);

	void SetVolume(float volume);

	EAmbientBlendType GetBlendType();

	void Think(float deltaTime);

	void CleanUp();
}
