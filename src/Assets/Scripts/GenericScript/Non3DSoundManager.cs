/*
 * Mixes the registered ambient sources every frame. It sums the weights per blend type, then sets
 * each Overlay source's volume from its share of the overlay total minus the greedy total. Every
 * source then runs its Think step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class Non3DSoundManager : Singleton<Non3DSoundManager>
{
    public AudioMixerGroup DefaultMixerGroup;
    public List<IAmbientSource> AmbientSources;

    private Non3DSoundManager()
    {
        // The list is built in the constructor, so it already exists before any Unity callback
        // runs.
        AmbientSources = new List<IAmbientSource>();
    }
    
    public void Update()
    {
        if (AmbientSources == null)
        {
            return;
        }

        float overlayWeight = 0,
            greedyWeight = 0;

        //total weights
        for (var i = 0; i < AmbientSources.Count; i++)
        {
            var source = AmbientSources[i];
            var type = source.GetBlendType();
            var weight = source.GetWeight();
            if (type == EAmbientBlendType.Overlay)
            {
                overlayWeight += weight;
            }
            else if (type == EAmbientBlendType.Greedy)
            {
                greedyWeight += weight;
            }
        }

        //calculate volumes
        var dt = Time.deltaTime;
        for (var i = 0; i < AmbientSources.Count; i++)
        {
            var source = AmbientSources[i];
            var type = source.GetBlendType();
            if (type == EAmbientBlendType.Overlay)
            {
                var weight = AmbientSources[i].GetWeight();
                // Division binds before subtraction. Overlay weights 1 and 3 with no Greedy weight
                // give volumes 0.25 and 0.75; a Greedy total of 0.5 turns these into 0 and 0.25
                // after Clamp01.
                AmbientSources[i].SetVolume(Mathf.Clamp01(weight/overlayWeight - greedyWeight));
            }

            source.Think(dt);
        }
    }

    public void AddAmbientSource(IAmbientSource audioSource)
    {
        AmbientSources.Add(audioSource);
    }

    public void RemoveAmbientSource(IAmbientSource source)
    {
        source.CleanUp();
        // CleanUp runs before removal. For a SimpleAmbientSource, a second CleanUp by the caller
        // does nothing.
        AmbientSources.Remove(source);
    }
}
