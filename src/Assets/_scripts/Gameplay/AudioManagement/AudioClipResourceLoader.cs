/*
 * Caches AudioClips loaded from Resources by path. GetClip returns the cached clip or loads it on
 * a miss.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioClipResourceLoader : Singleton<AudioClipResourceLoader>
{
    private Dictionary<string, AudioClip> _clipPathMapping;

    private AudioClipResourceLoader()
    {
        _clipPathMapping = new Dictionary<string, AudioClip>();
    }

    public AudioClip GetClip(string path)
    {
        if (!_clipPathMapping.TryGetValue(path, out AudioClip clip))
        {
            clip = LoadClip(path);
        }

        return clip;
    }

    /// <summary>
    /// A failed load is neither cached nor remembered, so each later GetClip retries it.
    /// Dictionary.Add throws if the path is already cached.
    /// </summary>
    public AudioClip LoadClip(string path)
    {
        AudioClip audioClip = Resources.Load<AudioClip>(path);

        if (audioClip == null)
        {
            Debug.LogError("Failed to load audio clip at " + path);
            return null;
        }

        _clipPathMapping.Add(path, audioClip);

        return audioClip;
    }
}
