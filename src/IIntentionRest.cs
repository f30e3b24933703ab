/// <summary>
/// A rest intention: a root intention with a priority, adding no members.
/// </summary>
public interface IIntentionRest : IAIIntention, IAIPriorityCalculator, IAIRootIntention
{
}
