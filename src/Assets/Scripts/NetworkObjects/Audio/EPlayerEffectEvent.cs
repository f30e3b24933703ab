/// <summary>
/// Player effect events, ranging from taking damage to being well fed.
/// </summary>
public enum EPlayerEffectEvent
{
    Damaged,
    Hurt,
    HurtFinal,
    Hungry,
    WellFed
}
