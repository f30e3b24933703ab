/*
 * Acts as a top-level root that competes on priority. GetPriority both picks a target and reports
 * 10 while one is held or 0 otherwise, and GainFocus and LoseFocus bracket the period in which
 * Think is called. The target is kept only as a UID and looked up through the EntityTracker
 * singleton each time. A dead, destroyed or distant target (beyond twice ThreatRange, 80 units)
 * therefore stops resolving and is forgotten. Think keeps one child: a flee action when ShouldFlee
 * says so, otherwise an attack action, and it replaces the child whenever that choice flips. If no
 * child can be created it falls back to the adapter's own Flee.
 */
using UnityEngine;

/// <summary>
/// Root that takes over when an enemy is perceived nearby: attack it if the creature can, flee from it otherwise
/// (or when badly hurt), and forget it once it is dead, gone or out of range.
/// </summary>
public class AIActionDealWithThreats : AIBaseAction, IAIIntention, IIntentionDealWithThreats
{
    private const float ThreatRange = 40f;
    private const float FleeHealthFraction = 0.25f;
    private const int FleeDistance = 50;

    private int _targetUID;
    private bool _hasTarget;
    private bool _fleeing;
    private IAIControlAdapter _adapter;
    private EntityStats _stats;

    public AIActionDealWithThreats()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _adapter = _entity.gameObject.GetComponentByInterface<IAIControlAdapter>();
        _stats = _entity.GetComponent<EntityStats>();
        _hasTarget = false;
        _fleeing = false;
    }

    /// <summary>
    /// Naming the current target again is ignored so the running child is not torn down. A new
    /// target drops the child so the next think builds one for it.
    /// </summary>
    public void SetTargetExplicit(int target)
    {
        if (_hasTarget && _targetUID == target)
        {
            return;
        }
        DestroyAction(_childAction);
        _targetUID = target;
        _hasTarget = true;
    }

    public float GetPriority()
    {
        if (_perception == null)
        {
            return 0f;
        }

        // A held target that no longer resolves is dropped together with its child and fleeing
        // state before a new search.
        if (_hasTarget && GetTarget() == null)
        {
            ForgetTarget();
        }

        if (!_hasTarget)
        {
            // The keys are compared with ThreatRange squared, so the loop treats them as squared
            // distances in rising order. It stops at the first key above 40 × 40 = 1600 and takes
            // the first live, non-null source before that.
            var enemies = _perception.GetNearestRelationships(ERelationshipTag.Enemy, ThreatRange);
            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies.Keys[i] > ThreatRange * ThreatRange)
                {
                    break;
                }

                var source = enemies.Values[i].Source;
                if (source != null && !source.Equals(null) && IsAlive(source))
                {
                    _targetUID = source.GetUID();
                    _hasTarget = true;
                    break;
                }
            }
        }

        // 10 is higher than what the other roots here report: explore gives 1 or 2 and go-home 0.5
        // or 3. Nutrition gives 2 plus hunger and passes 10 only once hunger exceeds 8, which is
        // more than 2400 seconds since the last meal.
        return _hasTarget ? 10f : 0f;
    }

    public void GainFocus()
    {
        _status = EAIActionStatus.Running;
    }

    public void LoseFocus()
    {
        // The target is kept, so regaining focus resumes the same encounter. The adapter is
        // stopped only if a flee was under way.
        DestroyAction(_childAction);
        if (_adapter != null && _fleeing)
        {
            _adapter.Stop();
        }
        _fleeing = false;
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        var target = GetTarget();
        if (target == null)
        {
            ForgetTarget();
            return EThinkSpeed.Frame;
        }

        // When the choice switches between fighting and fleeing mid-encounter, the current child
        // is destroyed so the other kind is created below.
        var shouldFlee = ShouldFlee();
        if (_childAction != null && shouldFlee != _fleeing)
        {
            DestroyAction(_childAction);
        }
        _fleeing = shouldFlee;

        if (_childAction == null)
        {
            _childAction = shouldFlee ? CreateFleeAction(target) : CreateAttackAction(target);
            // Creation fails, for example, when fleeing is wanted but no flee mapping exists. The
            // adapter's direct flee is then used, and creation is tried again next think since no
            // child is kept.
            if (_childAction == null)
            {
                if (_adapter != null)
                {
                    _adapter.Flee(target.GetGameObject());
                    _fleeing = true;
                }
                return EThinkSpeed.Normal;
            }
        }

        var thinkSpeed = _childAction.Think(deltaTime);
        // Any finished child, whether completed or impossible, ends the encounter. GetPriority may
        // then pick a new target.
        if (_childAction.GetStatus() != EAIActionStatus.Running)
        {
            ForgetTarget();
            return EThinkSpeed.Frame;
        }

        return thinkSpeed;
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Target:{0}\nFleeing:{1}", _hasTarget ? _targetUID.ToString() : "none", _fleeing);
    }

    private ITrackedObject GetTarget()
    {
        if (!_hasTarget || !Singleton<EntityTracker>.HasInstance())
        {
            return null;
        }

        var target = Singleton<EntityTracker>.Instance.GetObjectByUID(_targetUID);
        if (target == null || target.Equals(null) || target.GetGameObject() == null || !IsAlive(target))
        {
            return null;
        }

        // Twice ThreatRange, 80 units, holds a target that has backed off somewhat past the
        // 40-unit range in which it was acquired.
        if (Vector3.Distance(_entity.transform.position, target.GetCachedPosition()) > ThreatRange * 2f)
        {
            return null;
        }

        return target;
    }

    private void ForgetTarget()
    {
        DestroyAction(_childAction);
        _hasTarget = false;
        _fleeing = false;
    }

    private bool ShouldFlee()
    {
        // A creature with neither attack mapping always flees.
        if (_entity.GetIntentionMapping(typeof(IIntentionAttackCharacter)) == null && _entity.GetIntentionMapping(typeof(IIntentionAttack)) == null)
        {
            return true;
        }

        if (_stats == null)
        {
            return false;
        }

        var health = _stats.GetFluidEffect(EEntityFluidEffectType.Health);
        // Low health causes fleeing only if a flee mapping exists; the max check avoids dividing
        // by zero. Example: 20 of 100 gives 0.2 < 0.25 and flees, while 25 of 100 fights on.
        return health != null && health.GetMaxValue() > 0 && health.GetValue() / health.GetMaxValue() < FleeHealthFraction
            && _entity.GetIntentionMapping(typeof(IIntentionFlee)) != null;
    }

    private IAIIntention CreateFleeAction(ITrackedObject target)
    {
        if (_entity.GetIntentionMapping(typeof(IIntentionFlee)) == null)
        {
            return null;
        }

        // The enemy's velocity lets the flee action run from where the enemy is heading; with no
        // velocity provider, zero is used.
        var velocityProvider = target.GetGameObject().GetComponentByInterface<IVelocityProvider>();
        var velocity = velocityProvider != null && !velocityProvider.Equals(null) ? velocityProvider.GetVelocity() : Vector3.zero;

        var fleeAction = CreateAction<IIntentionFlee>();
        fleeAction.SetData(target, velocity, FleeDistance);
        return fleeAction;
    }

    private IAIIntention CreateAttackAction(ITrackedObject target)
    {
        // The character attack intention, when mapped, is preferred over the plain attack
        // intention.
        if (_entity.GetIntentionMapping(typeof(IIntentionAttackCharacter)) != null)
        {
            var packAction = CreateAction<IIntentionAttackCharacter>();
            packAction.SetData(target);
            return packAction;
        }

        var attackAction = CreateAction<IIntentionAttack>();
        attackAction.SetData(target);
        return attackAction;
    }

    /// <summary>
    /// A target with no stats or no health effect always counts as alive.
    /// </summary>
    private static bool IsAlive(ITrackedObject target)
    {
        var stats = target.GetEntityStats();
        if (stats == null)
        {
            return true;
        }

        var health = stats.GetFluidEffect(EEntityFluidEffectType.Health);
        return health == null || health.GetValue() > 0;
    }
}
