/*
 * Applies a time-varying series of entity effects to an entity's stats, scaled by a biome weight.
 * EntityEffectSet keeps effects keyed by time in a history buffer. Apply removes everything when
 * the weight is near zero. Otherwise it scales the weight by a raycast occlusion coefficient, asks
 * EntityEffectsWeightedContainer.Interpolate for the entries around the given time, applies each
 * with its share, and removes the other stored effects. Each set reuses one container for every
 * interpolation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EntityEffectSet
{

    public HistoryBufferNonSeq<IEntityEffectWrapper> EntityEffects;

    public EClimateEffectorEffectType Type;
    public GameObject Target;
    public Vector3 RaycastDir;
    public Vector3 Offset;
    public LayerMask LayerMask;

    public EntityEffectSet()
    {
        EntityEffects = new HistoryBufferNonSeq<IEntityEffectWrapper>();
        _weightedContainerCache = new EntityEffectsWeightedContainer();
    }
    /// <summary>
    /// Reused by every Apply call instead of allocating; it only holds the result of the latest
    /// interpolation.
    /// </summary>
    private readonly EntityEffectsWeightedContainer _weightedContainerCache;

    public EntityEffectSet AddEffect(IEntityEffect effect, double time)
    {
        // The effect goes into whichever container the buffer hands out for that time, and this is
        // returned so calls can be chained.
        var container = EntityEffects.GetContainerForSave(time);
        container.Data.Effect = effect;
        return this;
    }

    public void Apply(EntityStats stats, float weight, float time)
    {
        if (Mathfx.Approx(weight, 0, 0.001f))
        {
            RemoveAll(stats);
            return;
        }
        // Occlusion can make the weight zero here; the effects are then applied with zero weight
        // rather than removed.
        weight *= GetCoefficient(stats);
        EntityEffectsWeightedContainer.Interpolate(this, time, _weightedContainerCache);
        if (_weightedContainerCache.First != null)
        {
            var firstWeight = _weightedContainerCache.Weight * weight;
            _weightedContainerCache.First.Effect.Apply(stats, EHitboxItem.None, firstWeight);
        }
        if (_weightedContainerCache.Second != null)
        {
            // Weight is First's share, so the two shares sum to the scaled weight; e.g. Weight
            // 0.75 with weight 0.8 gives 0.6 and 0.2.
            var secondWeight = (1 - _weightedContainerCache.Weight) * weight;
            _weightedContainerCache.Second.Effect.Apply(stats, EHitboxItem.None, secondWeight);
        }
        var first = _weightedContainerCache.First;
        var second = _weightedContainerCache.Second;
        HistoryBufferTimeContainerNonSeq<IEntityEffectWrapper>[] spots = EntityEffects.Data;
        // Every stored effect other than the one or two just applied is removed; when neither
        // neighbour exists, nothing is removed.
        for (int i = 0; i < spots.Length; i++)
        {
            var effect = spots[i].Data.Effect;
            if (effect == null)
            {
                continue;
            }
            if (first != null && second != null)
            {
                if (effect != first.Effect && effect != second.Effect)
                {
                    spots[i].Data.Effect.Remove(stats, EHitboxItem.None);
                }
            }
            else if (first == null && second != null)
            {
                if (effect != second.Effect)
                {
                    spots[i].Data.Effect.Remove(stats, EHitboxItem.None);
                }
            }

            else if (first != null && second == null)
            {
                if (effect != first.Effect)
                {
                    spots[i].Data.Effect.Remove(stats, EHitboxItem.None);
                }
            }
        }
    }

    private void RemoveAll(EntityStats stats)
    {
        for (int i = 0; i < EntityEffects.Data.Length; i++)
        {
            IEntityEffect effect = EntityEffects.Data[i].Data.Effect;
            if (effect != null)
            {
                effect.Remove(stats, EHitboxItem.None);
            }
        }
    }

    #region Setters

    public EntityEffectSet SetRaycastOffset(Vector3 offset)
    {
        Offset = offset;
        return this;
    }

    public EntityEffectSet SetRaycastDir(Vector3 dir)
    {
        // Setting a direction also switches the type to Raycast.
        Type = EClimateEffectorEffectType.Raycast;
        RaycastDir = dir;
        return this;
    }

    public EntityEffectSet SetLayerMask(int mask)
    {
        LayerMask = mask;
        return this;
    }

    public EntityEffectSet SetType(EClimateEffectorEffectType t)
    {
        Type = t;
        return this;
    }
    #endregion

    public float GetCoefficient(EntityStats stats)
    {
        var startPoint = stats.transform.position + Offset;
        switch (Type)
        {
            case EClimateEffectorEffectType.Sun:
                // Sun casts toward Target over 400 units, while Raycast and LocalWind cast along
                // RaycastDir over the default 50. Any hit against LayerMask makes the coefficient
                // 0, and other types get 1.
                return IsBlocked((Target.transform.position - startPoint).normalized, startPoint, 400) ? 0 : 1;
            case EClimateEffectorEffectType.Raycast:
            case EClimateEffectorEffectType.LocalWind:
                return IsBlocked(RaycastDir, startPoint) ? 0 : 1;
        }
        return 1;
    }

    private bool IsBlocked(Vector3 dir, Vector3 position, float distance = 50)
    {
        Debug.DrawLine(position, position + dir * distance, Color.cyan, 2f);
        return Physics.Raycast(position, dir.normalized, distance, LayerMask);
    }
}

public class EntityEffectsWeightedContainer
{
    public IEntityEffectWrapper First;
    public IEntityEffectWrapper Second;
    public float Weight;

    public static EntityEffectsWeightedContainer Interpolate(EntityEffectSet set, double time, EntityEffectsWeightedContainer container)
    {
        HistoryBufferTimeContainerNonSeq<IEntityEffectWrapper> lower;
        HistoryBufferTimeContainerNonSeq<IEntityEffectWrapper> upper;

        var spots = set.EntityEffects;
        spots.FindTime(time, out lower, out upper);

        // lowerTime comes from the upper entry and upperTime from the lower one, so Weight runs
        // from 1 at the lower entry's time to 0 at the upper's. E.g. lower 0.2, upper 0.6 and time
        // 0.3 give (0.3−0.6)/(0.2−0.6) = 0.75 for First. When a neighbour is missing, the defaults
        // 0 and 1 are used in its place.
        double lowerTime = 0;
        double upperTime = 1;

        container.First = null;
        container.Second = null;

        if (lower != null)
        {
            container.First = lower.Data;
            upperTime = lower.Time;
        }

        if (upper != null)
        {
            container.Second = upper.Data;
            lowerTime = upper.Time;
        }

        container.Weight = (float)((time - lowerTime) / (upperTime - lowerTime));

        // Equal neighbour times give 0/0; the resulting NaN becomes 0, so Second receives the
        // whole weight.
        if (float.IsNaN(container.Weight))
        {
            container.Weight = 0;
        }

        return container;
    }

}
