/// <summary>
/// Names three AI state messages, with Idle first and so the default value.
/// </summary>
public enum EAIStateMessage
{
    Idle,
    Alerted,
    Eating
}
