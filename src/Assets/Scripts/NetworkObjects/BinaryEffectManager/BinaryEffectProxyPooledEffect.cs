/*
 * Base class for binary effects shown by a pooled effect object. Activate takes an instance from
 * GenericPool by the enum name of PooledObject. Think places the instance at this position plus an
 * unrotated Offset, and InstantTearDown returns it to the pool.
 */
using UnityEngine;

public class BinaryEffectProxyPooledEffect : BinaryEffectProxyBase {

    public Vector3 Offset;
    public PooledEffect.PooledEffectType PooledObject;
    protected PooledEffect ActiveObject;

    protected override void Activate()
    {
        ActiveObject = (PooledEffect)Singleton<GenericPool>.Instance.GetNewInstance(PooledObject.ToString());
    }

    protected override void InstantTearDown()
    {
        Singleton<GenericPool>.Instance.ReleaseInstance(ActiveObject);
        ActiveObject = null;
        IsTearingDown = false;
    }

    protected override void Think()
    {
        ActiveObject.transform.position = transform.position + Offset;
    }
}
