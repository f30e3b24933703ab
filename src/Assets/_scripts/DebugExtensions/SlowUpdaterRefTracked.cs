/*
 * Keeps a ref-tracked behaviour registered with the LoadBalancer singleton so it receives slow
 * updates. IsRegistered guards against registering twice. Registration happens on Start or network
 * instantiation, and deregistration on network destroy, Unity destroy, or StopSlowUpdate.
 * Subclasses override SlowUpdate, and the base version returns 0.
 */
using UnityEngine;

public class SlowUpdaterRefTracked<T> : RefTrackedBehavior<T>, ISlowUpdatable where T : RefTrackedBehavior<T>
{
    private bool IsRegistered = false;
    public float ThinksPerSecond = 1;
    [System.NonSerialized]
    public float ThinkCoefficient = 1;




    public void TryRegister()
    {

        if (!IsRegistered)
        {
            Singleton<LoadBalancer>.Instance.RegisterItem(this);
            IsRegistered = true;
        }
    }
    public void TryUnRegister()
    {

        // Deregistration needs the LoadBalancer instance to still exist, for example during
        // teardown. If it is gone, IsRegistered stays true.
        if (IsRegistered && Singleton<LoadBalancer>.HasInstance())
        {
            Singleton<LoadBalancer>.Instance.DeRegisterItem(this);
            IsRegistered = false;
        }
    }


    public virtual void Start()
    {
        TryRegister();
    }

    public override void OnNetInstantiate()
    {
        base.OnNetInstantiate();
        TryRegister();
    }

    /// <summary>
    /// Informs the SlowUpdater System that this is a non relevant object and it cannot slowupdate.
    /// </summary>
    public void StopSlowUpdate()
    {
       TryUnRegister();    
    }

    public float GetThinksPerSecond()
    {
        // Effective rate is the inspector value times the runtime coefficient. For example, 2 ×
        // 0.5 gives 1 think per second.
        return ThinksPerSecond * ThinkCoefficient;
    }

    public virtual float SlowUpdate(float tickSizes)
    {
        return 0;
    }

    public HurtMonoBehavior GetBehavior()
    {
        return this;
    }

    public override void OnNetDestroy()
    {
        base.OnNetDestroy();
        TryUnRegister();
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        TryUnRegister();
    }
}
