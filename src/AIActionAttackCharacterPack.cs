/*
 * Drives a pack-style attack on one tracked target by running one child intention at a time and
 * replacing it as conditions change. SetData must be called after Initialize to store the target
 * and broadcast an attacking message. Think then resolves the perception relationship each tick,
 * and GetNextAction picks a blind chase toward the last known position when the target is not
 * perceived. When it is perceived, GetNextAction picks an attack, a reposition around the target,
 * or a retreat. The action completes when a perceived target's health is at or below zero.
 */
using UnityEngine;

public class AIActionAttackCharacterPack : AIBaseAction, IAIIntention, IIntentionAttackCharacter, IIntentionEat
    {
        
        enum EPackHuntState
        {
            BlindChasing,
            MovingAway,
            Attacking,
        }
        
        /// <summary>
        /// _state is set only to BlindChasing, in GetNextAction, and is read only by
        /// GetDebugMessage.
        /// </summary>
        private EPackHuntState _state;
        /// <summary>
        /// Holds last tick's perception flag so Think can detect a switch between perceived and
        /// unperceived chasing.
        /// </summary>
        private bool _knowledgable;
        
        private float _maxAttackDistance;
        private Vector3 _attackDirection;
        /// <summary>
        /// Last offset handed to a moving-navigation child, kept for the debug output.
        /// </summary>
        private Vector3 _currentOffsetFromTarget;
        
        private AIIRelationshipSingular _relationship;
        private ITrackedObject _target;
        private EntityStats _targetEntityStats;
        
        private IAIControlCombatAdapter _combatAdapter;
        
        public AIActionAttackCharacterPack()
        {
        }

        public override void Initialize(AIEntity entity)
        {
            base.Initialize(entity);
            
            _combatAdapter = _entity.GetComponentByInterface<IAIControlCombatAdapter>();
            _maxAttackDistance = _combatAdapter.Range;
            _currentOffsetFromTarget = Vector3.zero;

        }
        
        float TargetHealth { get
        {
            // A target without EntityStats reads as zero health, so a perceived chase treats it as
            // already defeated and completes.
            return !_targetEntityStats ? 0 : _targetEntityStats.GetFluidEffect(EEntityFluidEffectType.Health).GetValue();
        } }

        public void SetData(ITrackedObject target, Vector3 dir)
        {
            if (Equals(target, null) || target.Equals(null))
            {
                _status = EAIActionStatus.Impossible;
                return;
            }
            _attackDirection = dir;
            _target = target;
            _targetEntityStats = _target.GetGameObject().GetComponent<EntityStats>();
            _maxAttackDistance = _entity.GetComponentByInterface<IAIControlCombatAdapter>().Range;

            // Announces the attack to other AI through the entity's communicator, carrying both
            // UIDs and the attack direction.
            _entity.Communicator.BroadcastMessage(new AIMessage_Attacking(_entity.TrackedObject.GetUID(), target.GetUID(), _attackDirection, 5.0f));
        }

        public void SetData(ITrackedObject target)
        {
            // The direction runs from the target toward this entity: self at (10,0,0) and target
            // at the origin give (1,0,0).
            var dir = (_entity.TrackedObject.GetCachedPosition() - target.GetCachedPosition()).normalized;
            SetData(target, dir);
        }
        
        public override EThinkSpeed Think(float deltaTime)
        {
            _relationship = (AIIRelationshipSingular)_perception.GetRelationship(_target);
            // With no relationship yet, the target is forced into perception and the action waits
            // a frame before choosing any child.
            if (_relationship == null || _relationship.Equals(null))
            {
                _perception.ForcePercieve(_target);
                return EThinkSpeed.Frame;
            }
            
            var knowledgable = _relationship.PerceivedThisTick;
            
            // A child chosen for the other mode (blind versus perceived) no longer fits, so it is
            // discarded and rebuilt below.
            if (knowledgable != _knowledgable)
            {
                DestroyAction(_childAction);
                _childAction = null;
            }
            
            _knowledgable = knowledgable;
            
            // Check if target is null, if so get outta here
            if (_target == null)
            {
                _status = EAIActionStatus.Impossible;
                GiveUp();
                return EThinkSpeed.Frame;
            }

            // If null then get a child action
            if (_childAction == null)
            {
                _childAction = GetNextAction();
                
                // If we can't, then abort; can't do anything
                if (_childAction == null)
                {
                    // GetNextAction may call Success and return null, so a Completed status must
                    // not be overwritten by GiveUp.
                    if (_status != EAIActionStatus.Completed)
                        GiveUp();
                    return EThinkSpeed.Frame;
                }
            }

            // If unable to execute child action, give up
            if (_childAction.GetStatus() == EAIActionStatus.Impossible)
            {
                GiveUp();
                return EThinkSpeed.Frame;
            }

            // If child action completed
            if (_childAction.GetStatus() == EAIActionStatus.Completed)
            {
                // A finished child is replaced immediately but first thinks next tick; a null
                // result leaves the slot empty so the block above retries.
                _childAction = GetNextAction();
                return EThinkSpeed.Frame;
            }

            _childAction.Think(deltaTime);
            
            return EThinkSpeed.Frame;
        }

        protected override string GetDebugMessage()
        {
            return string.Format("State:{0}\nOff:{1}", _state, _currentOffsetFromTarget);
        }

        private IAIIntention GetNextAction()
        {
            
            if (_target == null)
            {
                GiveUp();
                return null;
            }
            
            if(_relationship == null)
            {
                Debug.LogWarning("Error getting relationship with creature!");
                return null;
            }

            if (_relationship.PerceivedThisTick)
            {
                return DoKnowledgableChase(_target);
            }
            _state = EPackHuntState.BlindChasing;
            return DoBlindChase();

        }
        
        private IAIIntention DoBlindChase()
        {
            // Within 2 units of the last known position there is nothing left to follow, so the
            // entity wanders instead.
            if (Vector3.Distance(_entity.transform.position, _relationship.LastKnownPosition) < 2)
            {
                return CreateAction<IIntentionWander>();
            }
            
            var navigateAction = CreateAction<IIntentionNavigate>();
            if (navigateAction == null)
            {
                return null;
            }
            
            navigateAction.SetData(_relationship.LastKnownPosition, _combatAdapter.Range, EAIIntentionUrgency.Urgent);
            return navigateAction;
        }

        private IAIIntention DoKnowledgableChase(ITrackedObject target)
        {
            if (TargetHealth <= 0)
            {
                Success();
                return null;
            }

            // Attack returns null when on cooldown or closer than half the range; either way the
            // entity backs off through MoveAway.
            var attackAction = Attack(target);
            if (attackAction != null && !attackAction.Equals(null))
            {
                return attackAction;
            }

            return MoveAway(target);
        }

        private IAIIntention MoveAway(ITrackedObject target)
        {            
            var navigateAction = CreateAction<IIntentionNavigateToMoving>();
            // The goal lies away from the target at twice the attack range: with range 20 and the
            // target due west, it is 40 units east of the moving target, accepted within 2.
            _currentOffsetFromTarget = (_entity.TrackedObject.GetCachedPosition() - target.GetCachedPosition()).normalized * _maxAttackDistance * 2f;
            navigateAction.SetData(target, _currentOffsetFromTarget, 2f, EAIIntentionUrgency.Urgent);
            return navigateAction;
        }

        private IAIIntention Attack(ITrackedObject target)
        {
            var selfXZ = _entity.TrackedObject.GetCachedPosition().xz();
            var targetXZ = _target.GetCachedPosition().xz();
            
            var dist = Vector2.Distance(selfXZ, targetXZ);
            
            if (!_combatAdapter.CanAttack(target))
            {
                return null;
            }
            
            // Distances are on the XZ plane. With range 20: 25 navigates closer, 15 creates an
            // attack child, 8 returns null because it is under half range (10).
            if (dist < _maxAttackDistance)
            {
                if (dist < _maxAttackDistance / 2f)
                {
                    return null;
                }
            	var attackAction = CreateAction<IIntentionAttack>();
                if (attackAction == null)
                {
                    return null;
                }
                attackAction.SetData(_target);
                return attackAction;
            }
            var navigateAction = CreateAction<IIntentionNavigateToMoving>();
            // Out of range, the entity heads for a random point up to range away on each axis
            // around the target, stopping within three quarters of range (15 for range 20).
            _currentOffsetFromTarget = GetRandomOffset();
            navigateAction.SetData(target, _currentOffsetFromTarget, _maxAttackDistance *0.75f, EAIIntentionUrgency.Urgent);
            return navigateAction;
        }

        private Vector3 GetRandomOffset()
        {
            return new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)) * _maxAttackDistance;
        }

        private void Success()
        {
            _status = EAIActionStatus.Completed;
            DestroyAction(_childAction);
            _childAction = null;
        }

        private void GiveUp()
        {
                    
                    DestroyAction(_childAction);
                    _childAction = null;
            _status = EAIActionStatus.Impossible;
        }
    }
