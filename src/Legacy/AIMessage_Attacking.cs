using UnityEngine;

/// <summary>
/// A message telling creatures to react to one of their own being attacked
/// </summary>
public class AIMessage_Attacking : AIIMessage
{
    /// <summary>
    /// The attacker's networkView ID
    /// </summary>
    public int Target;

    /// <summary>
    /// Rough estimate of the joined between the hit and the monsters position
    /// </summary>
    public Vector3 AttackDirection;

    /// <summary>
    /// The sender can only be set through the constructor; Target, AttackDirection and Magnitude
    /// stay publicly writable.
    /// </summary>
    private int _sender;
    public float Magnitude;

    public AIMessage_Attacking(int sender, int target, Vector3 dir, float magnitude)
    {
        _sender = sender;
        Target = target;
        AttackDirection = dir;
        Magnitude = magnitude;
    }

    public int Sender
    {
        get { return _sender; }
    }

    public EAIIMessageType GetMessageType()
    {
        return EAIIMessageType.Attacking;
    }
}
