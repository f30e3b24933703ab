/// <summary>
/// Single method returning a float priority.
/// </summary>
public interface IAIPriorityCalculator
{
	float GetPriority();
}
