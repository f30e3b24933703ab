/*
 * Shows a binary effect as a pooled particle system whose box emitter is sized to this object's
 * bounds. Activate fetches the pooled effect and sets its box shape and emission rate. Think keeps
 * it at the rotated bounds centre plus Offset. TearDown stops emission and waits for live
 * particles to die before releasing the effect, while InstantTearDown releases it at once.
 */
using UnityEngine;
using System.Collections;

public class BinaryEffectProxyParticleSystem : BinaryEffectProxyPooledEffect
{
    public Bounds BoundsOverride;
    public Vector3 BoundsSizeModifier;
    public float EmissionRate = 30.0f;
    public Collider BoundsProvider;

    private ParticlePooledEffect _particleEffect;
    private Bounds _currentBounds;

    protected override void Initialise()
    {

    }

    protected override void Activate()
    {
        // The pool is keyed by the name string of the enum value.
        ActiveObject = (PooledEffect)Singleton<GenericPool>.Instance.GetNewInstance(PooledObject.ToString());
        _particleEffect = ActiveObject as ParticlePooledEffect;

        // When the pooled object is not a ParticlePooledEffect, this logs and returns with
        // _particleEffect null and no shape or emission set.
        if (_particleEffect == null)
        {
            Debug.LogError("Attempted to cast object to FireEffect failed!", ActiveObject);
            return;

        }

        _currentBounds = GetBounds();
        var s = _particleEffect.GetParticleSystem().shape;
        s.shapeType = UnityEngine.ParticleSystemShapeType.Box;
        s.box = _currentBounds.size;

        _particleEffect.GetParticleSystem().SetEmissionRate(EmissionRate);
        _particleEffect.GetParticleSystem().EnableEmission(true);
    }

    protected override IEnumerator TearDown()
    {
        // The fields are cleared first, so they no longer point at the fading effect while the
        // coroutine waits.
        var disposingEffect = _particleEffect;
        ActiveObject = null;
        _particleEffect = null;
        disposingEffect.GetParticleSystem().EnableEmission(false);
        // Checks once per frame until no particles remain.
        while (disposingEffect.GetParticleSystem().particleCount > 0)
        {
            yield return null;
        }
        Singleton<GenericPool>.Instance.ReleaseInstance(disposingEffect);
        IsTearingDown = false;
    }

    protected override void InstantTearDown()
    {
        Singleton<GenericPool>.Instance.ReleaseInstance(ActiveObject);
        ActiveObject = null;
        _particleEffect = null;
        IsTearingDown = false;
    }

    protected override void Think()
    {
        // The bounds centre and Offset are in local space and are rotated with this object.
        _particleEffect.transform.position = transform.position + transform.rotation * (_currentBounds.center + Offset);
        _particleEffect.transform.rotation = transform.rotation;
    }

    private Bounds GetBounds()
    {
        var b = BoundsOverride;
        if(BoundsProvider != null) {
            b = BoundsProvider.bounds;
            // The collider's world bounds centre becomes relative to the collider's position; the
            // size stays axis-aligned in world space.
            b.center -= BoundsProvider.transform.position;
        }
        // Expand adds the vector to the size, so size (2,2,2) with modifier (1,0,1) becomes
        // (3,2,3).
        b.Expand(BoundsSizeModifier);
        return b;
    }

    public void OnDrawGizmosSelected()
    {
        var b = GetBounds();
        // The gizmo box is drawn axis-aligned, with no rotation applied to the centre or Offset.
        Gizmos.DrawWireCube(transform.position + b.center + Offset, b.size);
    }
}
