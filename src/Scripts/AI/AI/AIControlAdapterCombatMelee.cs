/*
 * Applies instant melee damage and knockback to a target that is off cooldown, within AttackRange
 * and inside a forward cone, then plays the attack animation by RPC. The cooldown restarts only
 * when the target has EntityStats, and only the server's Update counts it down.
 */
using uLink;
using UnityEngine;

public class AIControlAdapterCombatMelee : HurtMonoBehavior, IAIControlCombatAdapter
{
    private float _nextAttack;
    public float AttackSpeed;
    public float DamageAmount = 70f;
    public float KnockbackAmount = 10f;
    public float AttackRange = 1f;
    public float RestrictAngle = 45f;


    private EntityEffectSourceData _effectSourceData;
    private Animator _animator;
    private ITrackedObject _selfTrackedObject;

    public AIControlAdapterCombatMelee()
    {
    }

	public void Start()
	{
        // Source data is built once and reused; each hit overwrites its Velocity.
        _effectSourceData = new EntityEffectSourceData
        {
            EntitySource = gameObject,
            SourceDescriptionKey = Singleton<GameManager>.Instance.GetDescriptionKey(gameObject)
        };

	    _animator = GetComponentInChildren<Animator>();
	    _selfTrackedObject = gameObject.GetComponentByInterface<ITrackedObject>();
	}

	public void AttackTarget(ITrackedObject target)
	{
	    if(_nextAttack > 0 || !CanAttack(target))
        {
	        return;
	    }

	    // Check if target is in range
	    var targetPos = target.GetCachedPosition();
	    var delta = targetPos - _selfTrackedObject.GetCachedPosition();

	    var sqrMag = Vector3.SqrMagnitude(delta);
        
	    // Check if target is in range
	    if(sqrMag > (AttackRange * AttackRange))
        {
	        return;
	    }
        
	    // Check if we are facing direction of attack
	    var angle = Vector2.Angle(delta.xz(), transform.forward.xz());
        
        // Check if the target is in the angle from creature's forward direction
	    if (angle > RestrictAngle) // Attacker is too far to the side or behind
        {
	        return;
	    }

	    var entityStats = target.GetGameObject().GetComponent<EntityStats>();
        
	    if (entityStats != null)
	    {
	        IEntityFluidEffect damageEffect = entityStats.GetFluidEffect(EEntityFluidEffectType.Damage);
	        _effectSourceData.Velocity = (transform.position - target.GetCachedPosition()).normalized;
            // Damage is applied by adding a negative amount to the Damage fluid.
            damageEffect.AddValue(-DamageAmount, _effectSourceData, true, true);

            var physicsController = target.GetGameObject().GetComponentByInterface<CharacterMotorSimple>();


            if (physicsController != null && !physicsController.Equals(null))
	        {
		   
                // Knockback pushes away from the attacker by KnockbackAmount plus 5 upward; on
                // level ground KnockbackAmount 10 gives a 10-unit horizontal push.
                physicsController.CurrentVelocity += (target.GetCachedPosition() - this.transform.position).normalized * KnockbackAmount + Vector3.up * 5; // Bounce us up a bit so we bounce slightly off the ground on hit
            }
            _nextAttack = AttackSpeed;
            UnreliableRPC("AtkAnm", uLink.RPCMode.All);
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
        // Unlike the ranged adapter, this RPC does not skip the server.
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
