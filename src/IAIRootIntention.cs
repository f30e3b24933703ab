/// <summary>
/// Root intention that is both an intention and a priority source, with focus gain and loss.
/// </summary>
public interface IAIRootIntention : IAIIntention, IAIPriorityCalculator
{
	void GainFocus();
	void LoseFocus();
}
