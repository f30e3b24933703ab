/*
 * Plays a creature's attack, alert, idle and footstep sounds through one AudioSource. Attack,
 * alert and idle each pick a clip from their group via AudioClipManager and only start when the
 * source is silent, so none of them cuts another off. While the component is enabled, a coroutine
 * tries an idle sound every 20 to 49 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GenericCreatureSoundManager : HurtMonoBehavior, ICreatureSoundManager
{
	public ESoundGroupType AttackSound;
    public ESoundGroupType AlertSound;
    public ESoundGroupType IdleSound;

    public AudioSource SoundSource;

    private WaitForSeconds[] _waitCache;

    public AudioSource GetAudioSource()
    {
        return SoundSource;
    }
	
	void Awake()
	{
        // Ten intervals are rolled once and then reused, so the loop allocates no waits. The int
        // overload of Random.Range excludes 50.
        _waitCache = new[]
		{
			new WaitForSeconds(Random.Range(20, 50)),
			new WaitForSeconds(Random.Range(20, 50)),
			new WaitForSeconds(Random.Range(20, 50)),
			new WaitForSeconds(Random.Range(20, 50)),
			new WaitForSeconds(Random.Range(20, 50)),
			new WaitForSeconds(Random.Range(20, 50)),
			new WaitForSeconds(Random.Range(20, 50)),
			new WaitForSeconds(Random.Range(20, 50)),
			new WaitForSeconds(Random.Range(20, 50)),
			new WaitForSeconds(Random.Range(20, 50))
		};
        // A priority value near Unity's lowest, so these voices give way first when voices run
        // short.
        SoundSource.priority = 200;
	}

	void OnEnable()
	{
        // Re-enables a source that GenericAnimationInputs.Die turned off.
        if (SoundSource)
        {
            SoundSource.enabled = true;
        }
        // Stops any running loop first, so enabling again never leaves two loops running.
        StopCoroutine("AmbientSoundLoop");
        StartCoroutine("AmbientSoundLoop");
	}
    
    public void PlayFootstep()
    {
        if (SoundSource.isActiveAndEnabled)
        {
            // PlayOneShot layers over whatever is playing, which is why there is no isPlaying
            // check here; the surface is always dirt.
            SoundSource.PlayOneShot(AudioClipManager.Instance.GetRandomFootstepSound(EMaterialType.Dirt));
        }
    }

    public void PlayAttack()
    {
        if (SoundSource.isActiveAndEnabled && !SoundSource.isPlaying)
        {
            AudioClip clip = AudioClipManager.Instance.GetRandomClipFromGroup(AttackSound);
            SoundSource.clip = clip;
            SoundSource.loop = false;
            SoundSource.Play();
        }
    }

    public void PlayAlert()
    {
        if (SoundSource.isActiveAndEnabled && !SoundSource.isPlaying)
        {
            AudioClip clip = AudioClipManager.Instance.GetRandomClipFromGroup(AlertSound);
            SoundSource.clip = clip;
            SoundSource.loop = false;
            SoundSource.Play();
        }
    }

    public IEnumerator AmbientSoundLoop()
    {
        // The first idle attempt waits one frame.
        yield return null;
        while (true)
        {
            if (SoundSource.isActiveAndEnabled && !SoundSource.isPlaying)
            {
                SoundSource.clip = AudioClipManager.Instance.GetRandomClipFromGroup(IdleSound);
                SoundSource.loop = false;
                SoundSource.Play();
            }

            // Waits one of the cached intervals. If the source is busy at the next check, that
            // cycle is skipped rather than queued.
            yield return _waitCache.Random();
        }
    }
}
