using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using UnityEngine;

/// <summary>
/// Fluent builder: every Add call returns this, so calls can be chained.
/// </summary>
public class BiomeConfiguration
{
    public List<EntityEffectSet> EntityEffectSets;


    /// <summary>
    /// The Skybox settings here. 
    /// t=0 refers to the initial background setting and after that counts forward from that
    ///
    /// floats.min indicates the lower bounds of the buffer, should not appear anywhere else in this buffer
    /// Also includes the base falues, and has double.min too. 
    ///
    /// Operations are serial, and are applied in order.
    /// </summary>
    public HistoryBufferNonSeq<EnvironmentEffectsFrame> EnvironmentEffectorsAdditive;

    /// <summary>
    /// These override the fogging effects of previous effects, and additive effects are writtern ontop of this
    /// Final in the chain
    /// </summary>
    public HistoryBufferNonSeq<EnvironmentEffectsFrame> EnvironmentEffectorsOverride;

    /// <summary>
    /// These factor in as percentage effects. 
    /// </summary>
    public HistoryBufferNonSeq<EnvironmentEffectsFrame> EnvironmentEffectorsMultiplicative;

    /// <summary>
    /// This calls whenevery a player enters or exits an object.
    /// </summary>
    public Action OnEnteredBiome = null;
    public Action OnExitedBiome = null;

    /// <summary>
    /// Used by AddAdditiveAestheticEffector, do not modify directly
    /// </summary>
    public EnvironmentEffectsFrame Last;

    public List<AudioClip> DaytimeAmbientClips;
    public List<AudioClip> NighttimeAmbientClips;

    public BiomeConfiguration()
    {
        DaytimeAmbientClips = new List<AudioClip>();
        NighttimeAmbientClips = new List<AudioClip>();
        EntityEffectSets = new List<EntityEffectSet>();
        EnvironmentEffectorsAdditive = new HistoryBufferNonSeq<EnvironmentEffectsFrame>();
        EnvironmentEffectorsMultiplicative = new HistoryBufferNonSeq<EnvironmentEffectsFrame>();
        EnvironmentEffectorsOverride = new HistoryBufferNonSeq<EnvironmentEffectsFrame>();
    }

    public BiomeConfiguration AddNighttimeAmbientSound(string name)
    {
        // Headless builds load no ambient audio and, below, keep no aesthetic effectors.
        if (GameManager.Instance.HeadlessBuild)
            return this;
        AudioClip clip = AudioClipResourceLoader.Instance.GetClip(name);
        if (clip == null)
        {
            // A missing clip is logged and skipped, and the chain continues.
            Debug.LogError("Failed to load ambient sound at " + name);
        }
        else
        {
            NighttimeAmbientClips.Add(clip);
        }
        return this;
    }

    public BiomeConfiguration AddDaytimeAmbientSound(string name)
    {
        if (GameManager.Instance.HeadlessBuild)
            return this;
        AudioClip clip = AudioClipResourceLoader.Instance.GetClip(name);
        if (clip == null)
        {
            Debug.LogError("Failed to load ambient sound at " + name);
        }
        else
        {
            DaytimeAmbientClips.Add(clip);
        }
        return this;
    }

    public BiomeConfiguration AddEffectSet(EntityEffectSet entityEffectSet)
    {
        EntityEffectSets.Add(entityEffectSet);
        return this;
    }

    public BiomeConfiguration AddAdditiveAestheticEffector(EnvironmentEffectsFrame effector, double time)
    {
        if (GameManager.Instance.HeadlessBuild)
            return this;
        // The container's Data for this time is overwritten, not merged.
        HistoryBufferTimeContainerNonSeq<EnvironmentEffectsFrame> container = 
            EnvironmentEffectorsAdditive.GetContainerForSave(time);

        // Remembered so AppendToLastAdditiveAestheticEffector can build on it.
        Last = effector;
        container.Data = effector;
        return this;
    }

    public BiomeConfiguration AppendToLastAdditiveAestheticEffector(EnvironmentEffectsFrame effector, double time)
    {
        if (GameManager.Instance.HeadlessBuild)
            return this;

        // Works on a copy, so the frame held in Last is not altered. Needs an earlier
        // AddAdditiveAestheticEffector call to set Last.
        var v = new EnvironmentEffectsFrame();
        v.Copy(Last);
        EnvironmentEffectsFrame.ApplyOverride(v, effector, 1.0f);

        HistoryBufferTimeContainerNonSeq<EnvironmentEffectsFrame> container =
            EnvironmentEffectorsAdditive.GetContainerForSave(time);

        // Successive appends build on each other, each starting from the combined frame.
        Last = v;
        container.Data = v;
        return this;
    }

    /// <param name="time">presumably 0, applies at the end of all the other overrides.</param>
    public BiomeConfiguration AddOverrideAestheticEffector(EnvironmentEffectsFrame effector, double time)
    {
        if (GameManager.Instance.HeadlessBuild)
            return this;
        HistoryBufferTimeContainerNonSeq<EnvironmentEffectsFrame> container =
            EnvironmentEffectorsOverride.GetContainerForSave(time);
        container.Data = effector;
        return this;
    }

    public BiomeConfiguration AddMultiplicativeAestheticEffector(EnvironmentEffectsFrame effector, double time)
    {
        if (GameManager.Instance.HeadlessBuild)
            return this;
        HistoryBufferTimeContainerNonSeq<EnvironmentEffectsFrame> container =
            EnvironmentEffectorsMultiplicative.GetContainerForSave(time);
        container.Data = effector;
        return this;
    }

    public BiomeConfiguration AddDelegateTriggerOnEntry(Action action)
    {
        // Actions add up rather than replace each other; adding to a null delegate is allowed.
        OnEnteredBiome += action;

        return this;
    }


    public BiomeConfiguration AddDelegateTriggerOnExit(Action action)
    {
        OnExitedBiome += action;
        return this;
    }
}
