/// <summary>
/// Contract for objects that broadcast an AIIMessage and receive ones sent to them.
/// </summary>
public interface AIICommunicator
{
    void BroadcastMessage(AIIMessage message);
    void ReceiveMessage(AIIMessage message);
}
