/*
 * Forwards first-person animation events to the PlayerAudioManager of whichever player GameManager
 * currently focuses. Start and Update swap FocusedPlayer and AudioManager together when the focus
 * changes to another non-null player. Footstep and PlaySound pass events through on clients, each
 * with its own 0.1 second throttle.
 */
using UnityEngine;
using uLink;

public class PlayerFPSAnimationEventSoundManager : UnityEngine.MonoBehaviour
{
    public PlayerAudioManager AudioManager;
    public GameObject FocusedPlayer;
    private float _lastStepTime;
    private float _lastGunSound;
    public GameObject MarkerRight;
    public GameObject MarkerLeft;

    public void Start()
    {
        setFocusedPlayer();
    }

    public void Update()
    {
        // A focus change to null keeps the previous player and audio manager.
        if (Singleton<GameManager>.Instance.FocusedPlayer != FocusedPlayer && Singleton<GameManager>.Instance.FocusedPlayer != null)
            setFocusedPlayer();
    }

    public void setFocusedPlayer()
    {
        if (Singleton<GameManager>.Instance.FocusedPlayer != null && FocusedPlayer != Singleton<GameManager>.Instance.FocusedPlayer)
        {
            FocusedPlayer = Singleton<GameManager>.Instance.FocusedPlayer;
            AudioManager = FocusedPlayer.GetComponent<PlayerAudioManager>();
        }
    }

    public void Footstep()
    {
        if (!uLink.Network.isServer && Time.time - _lastStepTime >= 0.1f)
        {
            _lastStepTime = Time.time;
            AudioManager.FootStep();
        }
    }

    public void PlaySound(int soundId)
    {
        if (!uLink.Network.isServer && Time.time - _lastGunSound >= 0.1f)
        {
            _lastGunSound = Time.time;
            AudioManager.PlaySound(soundId);
        }
    }
}
