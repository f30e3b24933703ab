/// <summary>
/// The state of an AI action: still running, completed, or found impossible.
/// </summary>
public enum EAIActionStatus
{
    Running,
    Completed,
    Impossible
}
