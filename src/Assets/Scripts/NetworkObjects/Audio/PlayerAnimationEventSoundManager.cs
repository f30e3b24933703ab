/*
 * Forwards footstep and sound animation events to the PlayerAudioManager found among this object's
 * ancestors, on clients only. Each kind of event has its own 0.1 second throttle, so footsteps
 * never block sound ids.
 */
using UnityEngine;
using uLink;

public class PlayerAnimationEventSoundManager : UnityEngine.MonoBehaviour
{
    private PlayerAudioManager _audioManager;
    private float _lastStepTime;
    private float _lastGunSound;
    public GameObject MarkerRight;
    public GameObject MarkerLeft;

    public void Awake()
    {
        _audioManager = transform.GetComponentInAncestors<PlayerAudioManager>();
    }

    public void Footstep()
    {
        // Does nothing when no audio manager was found in the ancestors.
        if (!uLink.Network.isServer && _audioManager != null && Time.time - _lastStepTime >= 0.1f)
        {
            _lastStepTime = Time.time;
            _audioManager.FootStep();
        }
    }

    public void PlaySound(int soundId)
    {
        if (!uLink.Network.isServer && _audioManager != null && Time.time - _lastGunSound >= 0.1f)
        {
            _lastGunSound = Time.time;
            _audioManager.PlaySound(soundId);
        }
    }
}
