/// <summary>
/// Kinds of pooled object, valued from PooledAudioSource = 0 in order.
/// </summary>
public enum EPooledObjectType
{
    PooledAudioSource,
    PlayerRagdoll,
    BorRagdoll,
    JalvavoRagdoll,
    JalvavoForrestRagdoll,
    MeleeAttackRagdoll,
    AnchorpointVisualisation,
    AnchorpointVisualisationPipe
}
