/// <summary>
/// A wander intention that declares nothing beyond IAIIntention.
/// </summary>
public interface IIntentionWander : IAIIntention
{
}
