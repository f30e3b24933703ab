/// <summary>
/// Lists the message kinds that an AIIMessage reports through GetMessageType.
/// </summary>
public enum EAIIMessageType
{
    Attacking,
    Damaged,
    Experience,
    Moving
}
