/*
 * Turns a particle system's emission on or off every frame by comparing the current value of one
 * fluid effect on Stats against Value, using the chosen Comparison.
 */
using UnityEngine;

public class EntityDrivenParticleSystem : MonoBehaviour
{
    private ParticleSystem _particleSystem;
    public EntityStats Stats;
    public EEntityFluidEffectType Type;
    public float Value;

    public EqualityType Comparison;

    public enum EqualityType
    {
        LessThan,
        EqualTo,
        GreaterThan
    }

    private void Start()
    {
        // The particle system is fetched once in Start, so Update relies on a ParticleSystem
        // sitting on the same object.
        _particleSystem = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        IEntityFluidEffect fluidEffect = Stats.GetFluidEffect(Type);
        if (fluidEffect == null)
        {
            // A missing fluid effect only logs, leaving emission as it was on the last successful
            // frame.
            Debug.Log("Attempted to get fluid effect but it was null!");
            return;
        }
        float storedValue = fluidEffect.GetValue();
        switch (Comparison)
        {
            case EqualityType.LessThan:
                _particleSystem.EnableEmission(storedValue < Value);
                break;
            case EqualityType.EqualTo:
                // EqualTo matches only within Mathf.Approximately's float tolerance, not across a
                // range.
                _particleSystem.EnableEmission(Mathf.Approximately(storedValue, Value));
                break;
            case EqualityType.GreaterThan:
                _particleSystem.EnableEmission(storedValue > Value);
                break;
        }
    }
}
