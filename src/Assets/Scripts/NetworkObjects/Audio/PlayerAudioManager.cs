/*
 * Plays a player's client-side sounds: landings, hurt and hunger cues, footsteps by ground
 * material, weapon handling sounds, and groups the server sends through the FX, PF and PS RPCs.
 * Update watches the grounded flag from CharacterAnimationInputs to detect landings. Animation
 * event forwarders call FootStep and PlaySound. Several entry points return at once on the server.
 */
using Assets.Scripts.Core;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using uLink;

public class PlayerAudioManager : HurtMonoBehavior
{
    public AudioSource FootstepSource;
    public AudioSource GunshotSource;
    public AudioSource ImpactSource;

    private CharacterAnimationInputs _animInputs;
    private bool _lastGrounded;
    private float _timeNotGrounded;
    private ICharacterControllerGrounded _controller;
    private CrosshairHitIndicator _crosshairHit;
    private float _lastEffectTime;


    private void Awake()
    {
        _animInputs = GetComponent<CharacterAnimationInputs>();
        _controller = gameObject.GetComponentByInterface<ICharacterControllerGrounded>();
        _lastEffectTime = 0;
        // Looked up once from the scene; PF and PS write its AlphaValue for the hit groups.
        _crosshairHit = FindObjectOfType<CrosshairHitIndicator>();
    }

    public void OnNetInstantiate()
    {
        _timeNotGrounded = 0;
        _lastGrounded = false;
    }

    private void Update()
    {
        if (uLink.Network.isServer)
        {
            return;
        }

        var time = Time.time;

        // Records only the moment of leaving the ground, so the value marks the start of the
        // current time in the air.
        if (_lastGrounded && !_animInputs.IsGrounded)
        {
            _timeNotGrounded = time;
        }

        // A landing after more than 0.2 s in the air plays SoftFall. Leaving the ground at 5.0 and
        // landing at 5.3 plays it; landing at 5.15 does not.
        if (!_lastGrounded && _animInputs.IsGrounded && ((time - _timeNotGrounded) > 0.2f))
        {
            FootstepSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.SoftFall), 0.2f);
        }

        _lastGrounded = _animInputs.IsGrounded;
    }

    public void FXEventClient(EPlayerEffectEvent code)
    {
        float time = Time.time;

        // One 0.5 s cooldown is shared by all effect codes. Hurt at 10.0 plays, Hungry at 10.3 is
        // dropped, and a code at 10.6 plays.
        if (time < _lastEffectTime + 0.5f)
        {
            return;
        }

        switch (code)
        {
            case EPlayerEffectEvent.Hurt:
            case EPlayerEffectEvent.Damaged:
                FootstepSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.PlayerOuch), 0.7f);
                break;
            case EPlayerEffectEvent.Hungry:
                FootstepSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.PlayerHungry), 0.7f);
                break;
            case EPlayerEffectEvent.WellFed:
                FootstepSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.PlayerWellFed), 0.7f);
                break;
        }

        // Set on every accepted call, including codes with no case, so those codes also start the
        // cooldown.
        _lastEffectTime = Time.time;
    }

    [uLink.RPC]
    public void FX(byte code)
    {
        if (uLink.Network.isServer)
        {
            return;
        }

        // The byte from the RPC is cast straight to the enum.
        var effect = (EPlayerEffectEvent)code;

        FXEventClient(effect);
    }


    public void PlayGroupRandom(ESoundGroupType group, float volumeScale = 1)
    {
        if (uLink.Network.isServer)
        {
            return;
        }

        GunshotSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(group));
    }

    public void PlaySoundClientFootstepSource(ESoundGroupType group)
    {
        // Arrow and automatic bullet hit groups set the crosshair indicator's AlphaValue to 1
        // before the sound plays.
        if (group == ESoundGroupType.ArrowHit || group == ESoundGroupType.AutoBulletHit)
        {
            _crosshairHit.AlphaValue = 1f;
        }

        FootstepSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(group));
    }

    [uLink.RPC]
    public void PF(byte type)
    {
        var group = (ESoundGroupType)type;
        PlaySoundClientFootstepSource(group);
    }

    [uLink.RPC]
    public void PS(byte type)
    {
        var group = (ESoundGroupType)type;

        if (group == ESoundGroupType.ArrowHit || group == ESoundGroupType.AutoBulletHit)
        {
            _crosshairHit.AlphaValue = 1f;
        }

        GunshotSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(group));
    }


    internal void FootStep()
    {
        if (uLink.Network.isServer)
        {
            return;
        }

        // A footstep needs a horizontal speed of at least 3 from the velocity spring, ignoring the
        // vertical part, and ground contact.
        if (_animInputs.VelocitySpring.CurrentValue.xz().magnitude < 3 || !_animInputs.IsGrounded)
        {
            return;
        }

        // Without a component implementing the grounded controller interface, the Dirt footstep
        // set is used.
        if (_controller != null)
        {
            FootstepSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomFootstepSound(_controller.GetGroundedMaterial()), 0.3f);
        }
        else
        {
            FootstepSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomFootstepSound(EMaterialType.Dirt), 0.3f);

        }
    }

    public void PlaySound(int soundId)
    {
        if (uLink.Network.isServer)
        {
            return;
        }

        // Sound ids 1 to 5 each pick a gun handling group and volume; any other id plays nothing.
        if (soundId == 1) //grab
        {
            FootstepSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.GunHandleImpact), 0.2f);
        }
        else if (soundId == 2) //pullback
        {
            FootstepSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.GunBoltPullback), 0.2f);
        }
        else if (soundId == 3) //push
        {
            FootstepSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.GunBoltPushforward), 0.2f);
        }
        else if (soundId == 4) //insert
        {
            FootstepSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.GunClipInsert), 0.5f);
        }
        else if (soundId == 5) //gunhit
        {
            FootstepSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.GunClipHit), 1f);
        }
    }
}
