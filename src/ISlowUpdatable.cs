/// <summary>
/// Slow-update contract returning a float, with a thinks-per-second rate and owning behaviour.
/// </summary>
public interface ISlowUpdatable
{
	float SlowUpdate(float tickSizes);
	float GetThinksPerSecond();
	HurtMonoBehavior GetBehavior();
}
