/*
 * Caches sprites and textures by name in two static dictionaries. A lookup returns the cached
 * asset when it is present and not destroyed. Otherwise it loads the asset through Resources.Load
 * and caches any hit. The Add methods fill the caches directly, either replacing or keeping an
 * entry with the same name.
 */
using System.Collections.Generic;
using UnityEngine;

// Looks sprites and textures up by name: those added by mods first, then Resources.
public static class SpriteResourceLoader
{
    private static readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
    private static readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

    public static Sprite GetSprite(string name)
    {
        return GetSprite(name, true);
    }

    /// <summary>
    /// A null or empty name returns null before any lookup or log.
    /// </summary>
    public static Sprite GetSprite(string name, bool logMissing)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        Sprite sprite;
        // The != null test uses Unity object equality, so an entry whose asset was destroyed falls
        // through to a fresh load.
        if (_sprites.TryGetValue(name, out sprite) && sprite != null)
        {
            return sprite;
        }
        sprite = Resources.Load<Sprite>(name);
        // Missing sprites are not cached, so every later request tries Resources again, and logs
        // again when logMissing is set.
        if (sprite == null)
        {
            if (logMissing)
            {
                Debug.LogError("Failed to load sprite " + name);
            }
            return null;
        }
        _sprites[name] = sprite;
        return sprite;
    }

    public static Texture GetTexture(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        Texture texture;
        if (_textures.TryGetValue(name, out texture) && texture != null)
        {
            return texture;
        }
        // Unlike GetSprite, a missing texture returns null without logging.
        texture = Resources.Load<Texture>(name);
        if (texture != null)
        {
            _textures[name] = texture;
        }
        return texture;
    }

    public static void AddSprites(Sprite[] sprites, bool overwrite)
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            // With overwrite false, the first asset added under a name wins; with true, the last
            // one does.
            if (overwrite || !_sprites.ContainsKey(sprites[i].name))
            {
                _sprites[sprites[i].name] = sprites[i];
            }
        }
    }

    public static void AddTextures(List<Texture> textures, bool overwrite)
    {
        // A null list adds nothing.
        if (textures == null)
        {
            return;
        }
        for (int i = 0; i < textures.Count; i++)
        {
            if (overwrite || !_textures.ContainsKey(textures[i].name))
            {
                _textures[textures[i].name] = textures[i];
            }
        }
    }
}
