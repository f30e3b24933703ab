/// <summary>
/// Lists urgency levels for AI intentions, declared in order from Lazy to Leap.
/// </summary>
public enum EAIIntentionUrgency
{
    Lazy,
    Normal,
    Urgent,
    Leap
}
