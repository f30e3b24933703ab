public interface IIntentionWander : IAIIntention
{
}
