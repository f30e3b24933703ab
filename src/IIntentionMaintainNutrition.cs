/// <summary>
/// A root intention with a priority calculator, adding no members of its own.
/// </summary>
public interface IIntentionMaintainNutrition : IAIIntention, IAIPriorityCalculator, IAIRootIntention
{
}
