/*
 * Base class for behaviours that the LoadBalancer calls at a reduced rate instead of every frame.
 * It registers on Start or OnNetInstantiate, and the IsRegistered flag makes sure it registers
 * only once. It unregisters on StopSlowUpdate, OnNetDestroy or OnDestroy, but only while a
 * LoadBalancer instance still exists. Subclasses override SlowUpdate and NetworkStart, and the
 * rate they ask for is ThinksPerSecond scaled by ThinkCoefficient.
 */
using System;
using UnityEngine;

public class SlowUpdater : HurtMonoBehavior, ISlowUpdatable
{
    public float ThinksPerSecond = 1;
    /// <summary>
    /// NonSerialized, so this value is not saved with the component and starts at 1 on every
    /// instance.
    /// </summary>
    [NonSerialized]
    public float ThinkCoefficient = 1;
    bool IsRegistered;

    public void TryRegister()
    {
        if (!IsRegistered)
        {
            LoadBalancer.Instance.RegisterItem(this);
            IsRegistered = true;
        }
    }

    public void TryUnRegister()
    {
        // When no LoadBalancer instance exists, for example during shutdown, the flag stays true
        // and nothing is deregistered.
        if (IsRegistered && LoadBalancer.HasInstance())
        {
            LoadBalancer.Instance.DeRegisterItem(this);
            IsRegistered = false;
        }
    }

    public virtual void Start()
    {
        TryRegister();
    }

    public virtual void OnNetInstantiate()
    {
        // Registers before NetworkStart, so a subclass's network setup runs on an object that is
        // already registered.
        TryRegister();
        NetworkStart();
    }

    public virtual void NetworkStart()
    {
    }

    public void StopSlowUpdate()
    {
        TryUnRegister();
    }

    public float GetThinksPerSecond()
    {
        // With ThinksPerSecond 2 and ThinkCoefficient 0.5, the reported rate is 1.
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

    public virtual void OnNetDestroy()
    {
        TryUnRegister();
    }

    public virtual void OnDestroy()
    {
        TryUnRegister();
    }
}
