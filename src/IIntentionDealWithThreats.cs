/// <summary>
/// Root threat intention that can be given an explicit int target.
/// </summary>
public interface IIntentionDealWithThreats : IAIIntention, IAIPriorityCalculator, IAIRootIntention
{
	void SetTargetExplicit(int target);
}
