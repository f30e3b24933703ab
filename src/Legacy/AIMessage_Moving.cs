using UnityEngine;

/// <summary>
/// A message telling creatures to react to movement.
/// Ignored by creatures too far away to care.
/// </summary>
public class AIMessage_Moving : AIIMessage
{
    /// <summary>
    /// The location of the moving object.
    /// </summary>
    public Vector3 Location;

    /// <summary>
    /// The magnitude of the movement.
    /// </summary>
    public float Magnitude;

    private int _sender;

    /// <summary>
    /// The sender is set only here. Location and Magnitude are plain public fields open to later
    /// changes.
    /// </summary>
    public AIMessage_Moving(int sender, Vector3 location, float magnitude)
    {
        _sender = sender;
        Location = location;
        Magnitude = magnitude;
    }

    /// <summary>
    /// The sender.
    /// </summary>
    public int Sender
    {
        get { return _sender; }
    }

    public EAIIMessageType GetMessageType()
    {
        return EAIIMessageType.Moving;
    }
}
