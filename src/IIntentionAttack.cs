/// <summary>
/// Attack intention configured with one tracked target.
/// </summary>
public interface IIntentionAttack : IAIIntention
{
	void SetData(ITrackedObject target);
}
