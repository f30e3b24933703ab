/// <summary>
/// Client skybox effect with weight, per-tick update and teardown.
/// </summary>
public interface ISkyboxClientEffect
{
	void Teardown();

	void SetWeight(float weight);

	void Tick(float deltaTime);
}
