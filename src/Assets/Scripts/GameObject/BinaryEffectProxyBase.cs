/*
 * Base for components that switch on while their ancestor manager's binary effects intersect the
 * Triggers list. Every manager invalidation recomputes Active; a change calls Activate, or starts
 * teardown as a coroutine when possible and otherwise instantly. Think runs each frame only while
 * Active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BinaryEffectProxyBase : MonoBehaviour, IBinaryEffectProxy {
    public bool Active;
    public List<EEntityBinaryEffectType> Triggers;

    private IBinaryEffectManager _manager;
    protected bool IsTearingDown = false;

    public void Awake() {
        // Without a manager the component disables itself and skips Initialise and subscription;
        // OnDestroy relies on the null check to skip unsubscribing.
        _manager = transform.GetComponentByInterfaceInAncestors<IBinaryEffectManager>();
        if (_manager == null) {
            Debug.LogError("No ProxyBinaryEffectManager found!", this);
            enabled = false;
            return;
        }

        _manager.Invalidated += OnManagerInvalidated;
        Initialise();
    }

    protected virtual void Initialise() { }

    private void OnManagerInvalidated() {
        bool oldActive = Active;
        Active = _manager.GetCurrentBinaryEffects().Overlaps(Triggers);
        // Hooks fire only on transitions, so repeated invalidations with the same result do
        // nothing.
        if (oldActive != Active) {
            if (Active) {
                Activate();
            } else if( !Active) {
                IsTearingDown = true;
                // Unity cannot start coroutines on inactive objects, and a destroying manager
                // leaves no time to animate, so both cases fall back to the instant path.
                if (isActiveAndEnabled && !_manager.IsDestroying) {
                    StartCoroutine(TearDown());
                } else {
                    InstantTearDown();
                }
            }
        }
    }

    protected virtual void Activate() { }

    protected virtual IEnumerator TearDown() {
        InstantTearDown();
        yield break;
    }

    /// <summary>
    /// Overrides must clear IsTearingDown themselves, since the base reset only happens here.
    /// </summary>
    protected virtual void InstantTearDown() {
        IsTearingDown = false;
    }

    protected void Update() {
        if (!Active) return;
        Think();
    }

    protected virtual void Think() { }

    public void OnDestroy() {
        if (_manager == null) return;

        _manager.Invalidated -= OnManagerInvalidated;
    }
}
