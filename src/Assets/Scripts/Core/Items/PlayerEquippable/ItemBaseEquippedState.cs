using UnityEngine;

/// <summary>
/// Parent of all the references used by equipment
/// </summary>
public class ItemBaseEquippedState
{
    /// <summary>
    /// The entity manager
    /// </summary>
    public NetworkEntityManagerBase EntityManager;
    /// <summary>
    /// player's movement
    /// </summary>
    public CharacterMotorSimple Character;
    /// <summary>
    /// Player Stats
    /// </summary>
    public EntityStats PlayerStats;
    /// <summary>
    /// The holding model animator
    /// </summary>
    public CharacterAnimationInputs Animator;
    /// <summary>
    /// Time until item is ready to use
    /// </summary>
    public float TimeTillReady;
    /// <summary>
    /// Time until item is equipped from prolonged action
    /// </summary>
    public float TimeTillGet;
    /// <summary>
    /// Time until item is drawn
    /// </summary>
    public float TimeTillDrawn;
    /// <summary>
    /// Is this the client equipping it
    /// </summary>
    public bool IsOwner;
    /// <summary>
    /// The camera's transform
    /// </summary>
    public Transform CamPivot;

    /// <summary>
    /// Owner-side aim source; guns and melee swings on the owning client take their fire position
    /// and rotation from it.
    /// </summary>
    public NetMovementClientOwner OwnerMovement;
    /// <summary>
    /// Guns play fire and dry-fire sounds through it without a null check, so it must be set before
    /// a gun is used.
    /// </summary>
    public PlayerAudioManager AudioManager;
    public Transform ThirdPersonCamPos;
    public int LastHitTime;
}
