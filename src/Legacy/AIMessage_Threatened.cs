using UnityEngine;

/// <summary>
/// A message telling creatures to react to one of their own being attacked
/// </summary>
public class AIMessage_Threatened : AIIMessage
{
    /// <summary>
    /// The attacker's networkView ID
    /// </summary>
    public int Target;

    private int _sender;
    public float Magnitude;

    public AIMessage_Threatened(int sender, int attacker, float magnitude)
    {
        _sender = sender;
        Target = attacker;
        Magnitude = magnitude;
    }

    public int Sender
    {
        get { return _sender; }
    }

    /// <summary>
    /// Receivers switching on the message type see this message as Damaged.
    /// </summary>
    public EAIIMessageType GetMessageType()
    {
        return EAIIMessageType.Damaged;
    }
}
