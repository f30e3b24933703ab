using UnityEngine;

/// <summary>
/// A message to tell a creature about an experience it had with another target
/// </summary>
public class AIMessage_Experience : AIIMessage
{
    /// <summary>
    /// The target of the experience.
    /// </summary>
    public int Target;

    /// <summary>
    /// The degree of change.
    /// </summary>
    public float RelationshipDelta;

    /// <summary>
    /// The sender.
    /// </summary>
    private int _sender;

    /// <summary>
    /// The sender is fixed at construction. Target and RelationshipDelta are public fields that
    /// receivers may overwrite.
    /// </summary>
    public AIMessage_Experience(int sender, int target, float delta)
    {
        _sender = sender;
        Target = target;
        RelationshipDelta = delta;
    }

    public int Sender
    {
        get { return _sender; }
    }

    public EAIIMessageType GetMessageType()
    {
        return EAIIMessageType.Experience;
    }
}
