/*
 * Animation event receiver that forwards footstep and attack events to the ICreatureSoundManager
 * on an ancestor. Footsteps are skipped on a server, but attacks are not.
 */
using UnityEngine;

public class CreatureAnimationEventSoundManager : MonoBehaviour
{
    private ICreatureSoundManager _audioManager;

    public void Start()
    {
        _audioManager = GameObjectExtensions.GetComponentByInterfaceInAncestors<ICreatureSoundManager>(transform);
    }

    public void Footstep()
    {
        if (!uLink.Network.isServer)
        {
            _audioManager.PlayFootstep();
        }
    }

    public void Attack()
    {
        _audioManager.PlayAttack();    
    }
}
