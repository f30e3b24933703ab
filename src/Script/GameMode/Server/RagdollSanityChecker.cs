/*
 * Returns a pooled ragdoll to the GameObjectPool once DestroyInTime has elapsed, or as soon as any
 * coordinate's absolute value exceeds 20000. It registers with the LoadBalancer while enabled and
 * deregisters when disabled. SlowUpdate returns 20 after the position limit is tripped and 3
 * otherwise.
 */
using UnityEngine;

public class RagdollSanityChecker : HurtMonoBehavior, ISlowUpdatable
{
    public float DestroyInTime = 15f;
    public EPooledObjectType PooledObjectType;

    public float GetThinksPerSecond()
    {
        return 0.1f;
    }

    public float SlowUpdate(float tickSizes)
    {
        // _timeLeft starts at -1, so the countdown runs only after OnEnable has set it. Once it
        // reaches zero or below, this branch is skipped until the next enable.
        if (_timeLeft > 0f)
        {
            _timeLeft -= tickSizes;

            if (_timeLeft <= 0f)
            {
                Singleton<GameObjectPool>.Instance.ReturnObject(gameObject, PooledObjectType);
            }
        }

        Vector3 position = _transform.position;
        // The largest absolute coordinate is compared with the limit: (100, -25000, 3) gives
        // 25000, which is over 20000.
        float inConsideration = Mathf.Abs(position.x);
        inConsideration = Mathf.Max(Mathf.Abs(position.y), inConsideration);
        inConsideration = Mathf.Max(Mathf.Abs(position.z), inConsideration);

        if (inConsideration > PositionLimit)
        {
            Singleton<GameObjectPool>.Instance.ReturnObject(gameObject, PooledObjectType);
            return 20f;
        }

        return 3f;
    }

    public HurtMonoBehavior GetBehavior()
    {
        return this;
    }

    private void Awake()
    {
        _transform = transform;
    }

    private void OnEnable()
    {
        _timeLeft = DestroyInTime;
        Singleton<LoadBalancer>.Instance.RegisterItem(this);
    }

    private void OnDisable()
    {
        // The LoadBalancer singleton may already be gone during shutdown, so deregistration
        // happens only if it still exists.
        if (Singleton<LoadBalancer>.HasInstance())
        {
            Singleton<LoadBalancer>.Instance.DeRegisterItem(this);
        }
    }

    private float _timeLeft = -1f;

    private UnityEngine.Transform _transform;

    private const float PositionLimit = 20000f;
}
