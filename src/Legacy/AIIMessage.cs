/// <summary>
/// Contract for an AI message that exposes an int Sender and reports its EAIIMessageType.
/// </summary>
public interface AIIMessage
{
    int Sender { get; }
    EAIIMessageType GetMessageType();
}
