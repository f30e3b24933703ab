/*
 * Fires networked projectiles for an AI, gated by a cooldown that only the server's Update counts
 * down. Start builds, once, the effect array every projectile carries. AttackTarget checks the
 * cooldown, spawns a projectile through the network manager and gives it those effects. It
 * launches the projectile from FirePosition along a lead-predicted direction, triggers the attack
 * animation on clients by RPC and restarts the cooldown.
 */
using uLink;
using UnityEngine;

public class AIControlAdapterCombatRanged : HurtMonoBehavior, IAIControlCombatAdapter
{
    public Vector3 Gravity;
    
    public float PoisonAmount;

    /// <summary>
    /// Counts down toward zero; CanAttack ignores the target and checks only this value.
    /// </summary>
    private float _nextAttack;
    public float AttackSpeed;
    public float DamageAmount = 70f;
    public float AttackRange = 20f;
    public float AttackPower = 20f;
    
    private Animator _animator;

    public Transform FirePosition;

    private IEntityEffect[] _projectileEffects;
    
    public string ProjectileResourceString;

    public AIControlAdapterCombatRanged()
    {
    }

	public void Start()
	{
        _animator = GetComponentInChildren<Animator>();

        // Effects are built from the inspector values at Start, so later changes to DamageAmount
        // or PoisonAmount do not reach projectiles.
        var damagingEffect = new EntityEffectFluid(EEntityFluidEffectType.Damage,
            EEntityEffectFluidModifierType.AddValueWithMods, DamageAmount, 0f, false, true, true, float.MinValue,
            float.MaxValue);

        // A PoisonAmount of zero means projectiles carry damage only.
        if (Mathf.Approximately(PoisonAmount, 0))
        {
            _projectileEffects = new IEntityEffect[] {damagingEffect};
        }
        else
        {
            var poisonEffect = new EntityEffectFluid(EEntityFluidEffectType.Toxin, EEntityEffectFluidModifierType.AddValueWithMods, PoisonAmount, 0f, false, true, true, float.MinValue,
                float.MaxValue);
            _projectileEffects = new IEntityEffect[] {damagingEffect, poisonEffect};
        }
    }

	public void AttackTarget(ITrackedObject target)
	{
	    if(!CanAttack(target))
        {
            return;
	    }

	    if (target == null || target.Equals(null) || target.GetGameObject() == null)
        {
	        return;
	    }

	    // The projectile spawns at the origin; Launch is then given FirePosition's position as the
	    // start.
	    var projectileObj = Singleton<HNetworkManager>.Instance.NetInstantiate(ProjectileResourceString, Vector3.zero,
	        Quaternion.identity, GameManager.GetSceneTime());
	    
	    var projectileComponent = projectileObj.GetComponentByInterface<IProjectile>();
	   
        projectileComponent.GetImpactBehavior().EntityEffects = _projectileEffects;

	    var shootVector = GetPredictedShootVector(target);

	    Debug.DrawLine(FirePosition.position, FirePosition.position + shootVector, Color.yellow, 3);
	    Debug.Log(
	        string.Format("Fire pos: {0}\nFire Trajectory:{1}", FirePosition.position, shootVector));

	    // Launch velocity is the unit shoot direction scaled by AttackPower, so AttackPower 20
	    // gives speed 20.
	    projectileComponent.Launch(FirePosition.position,Quaternion.identity, shootVector * AttackPower, gameObject, true, 0f);
	    UnreliableRPC("AtkAnm", uLink.RPCMode.All);
	    _nextAttack = AttackSpeed;
	}

    public Vector3 GetPredictedShootVector(ITrackedObject target)
    {

        var targetVelocity = target.GetGameObject().GetComponentByInterface<IVelocityProvider>();

        if (targetVelocity != null && !targetVelocity.Equals(null))
        {
            var targetVelocityVector = targetVelocity.GetVelocity();
            var targetPosition = target.GetCachedPosition();
            
            // Lead time is AttackPower times this frame's deltaTime: AttackPower 20 at deltaTime
            // 0.02 gives 0.4, so a target moving at (5,0,0) is aimed 2 units ahead on X.
            float distanceKmTime = AttackPower * Time.deltaTime;
            
            // Determine their velocity over one frame of kmTime
            Debug.DrawLine(targetPosition + targetVelocityVector * distanceKmTime, targetPosition + targetVelocityVector * distanceKmTime + Vector3.up, Color.cyan, 2f);
            
            // The direction is measured from this object's transform, while the projectile starts
            // at FirePosition.
            return ((targetPosition + targetVelocityVector * distanceKmTime) - transform.position).normalized;
            
            
        }
        else
        {
            return (target.GetCachedPosition() - transform.position).normalized;
        }
        
    }

    public float Range { get { return AttackRange; } }

    public bool CanAttack(ITrackedObject target)
    {
    return _nextAttack <= 0;
}
    
    [uLink.RPC]
    public void AtkAnm()
    {
        // The server skips the animation; only clients trigger it.
        if (uLink.Network.isServer)
        {
            return;
        }
        
        if (!_animator)
        {
            return;
        }
        
        if (_animator.enabled == true)
        {
            _animator.SetTrigger("Attack");
        }
    }

    public void Update()
    {
        if (uLink.Network.isServer)
        {
            _nextAttack -= Time.deltaTime;
        }
    }
}
