/// <summary>
/// AI intention lifecycle: initialize with an entity, Think on a time delta returning an
/// EThinkSpeed, report status, destroy.
/// </summary>
public interface IAIIntention
{
	EAIActionStatus GetStatus();
	IAIIntention GetLeafIntention();
	EThinkSpeed Think(float deltaTime);
	void Initialize(AIEntity entity);
	void OnDestroy();
}
