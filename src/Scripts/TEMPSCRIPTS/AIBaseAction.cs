/*
 * Base for nodes in an intention tree: each action holds at most one child. It creates that child
 * by intention interface through the entity's mapping and the shared instance pool, and returns it
 * to the pool when destroyed. Initialize must run before Think, since it binds the entity and
 * perception and sets the status to Running.
 */
using UnityEngine;

public abstract class AIBaseAction : IAIIntention
{

    protected EAIActionStatus _status;
    protected IAIIntention _childAction;
    // ReSharper disable once MemberCanBePrivate.Global
    protected IAIPerception _perception;
    protected AIEntity _entity;
    
    public abstract EThinkSpeed Think(float deltaTime);
    protected abstract string GetDebugMessage();

    protected AIBaseAction()
    {
    }
    
    public virtual void Initialize(AIEntity entity)
    {
        if (entity == null)
        {
            Debug.LogError("Attempted to initialise entity but entity was null");
        }
            
        _entity = entity;
        _perception = _entity.gameObject.GetComponentByInterface<IAIPerception>();
        _status = EAIActionStatus.Running;
    }

    public EAIActionStatus GetStatus()
    {
        return _status;
    }

    public IAIIntention GetLeafIntention()
    {
        // Follows child links down to the deepest active action.
        if (_childAction == null)
        {
            return this;
        }

        return _childAction.GetLeafIntention();
    }

    protected void DestroyAction(IAIIntention action)
    {
        if (_childAction == null)
        {
            return;
        }
        
        action.OnDestroy();
        if (Singleton<ClassInstancePool>.HasInstance())
        {
        	Singleton<ClassInstancePool>.Instance.ReleaseInstance(action);
        }
        _childAction = null;
    }

    public virtual void OnDestroy()
    {
        // Destroying a node recurses into its child, so tearing down a root releases the whole
        // chain.
        if (_childAction != null)
        {
            DestroyAction(_childAction);
            _childAction = null;
        }
    }

    protected TIntention CreateAction<TIntention>() where TIntention : class, IAIIntention
    {
        if (!_entity)
        {
            return null;
        }
        
        // The interface type is resolved to the entity's mapped action type before a pooled
        // instance is fetched and initialised.
        var action = (TIntention)Singleton<ClassInstancePool>.Instance.GetNewInstance(_entity.GetIntentionMapping(typeof(TIntention)));
        action.Initialize(_entity);
        return action;
    }
}
