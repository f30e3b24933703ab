// Stand-in for UnityEngine.AssetBundle (Unity engine, absent here): a bundle file is a list of assets in the plain asset format (README.md); a bundle folder holds one such file per asset. References resolve to the bundle's own entries, then to the other loaded bundles (latest first), then to Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> s_Bundles = new List<AssetBundle>();
        private List<Object> m_Assets = new List<Object>();
        private string m_Folder;
        private readonly HashSet<string> m_Read = new HashSet<string>(StringComparer.Ordinal);

        public static AssetBundle LoadFromFile(string path)
        {
            bool folder = Directory.Exists(path);
            if (!folder && !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(path), m_Folder = folder ? path : null };
            string[] files = folder ? Directory.GetFiles(path, "*.asset.txt", SearchOption.AllDirectories) : new[] { path };
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                bundle.ReadFile(file);
            }
            // Unity refuses a bundle that is already loaded, logging an error and returning null;
            // this stub keeps a second copy in the list.
            s_Bundles.Add(bundle);
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // Unity loads in the background and fills assetBundle when done; this stub loads at
            // once, before returning the request.
            return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name, Type type)
        {
            return Resources.Pick(m_Assets, type, Path.GetFileNameWithoutExtension(name));
        }

        public Object[] LoadAllAssets()
        {
            return m_Assets.ToArray();
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            var result = new List<T>();
            foreach (Object asset in m_Assets)
            {
                var found = (T)Resources.Pick(new List<Object> { asset }, typeof(T), null);
                if (found != null)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        public string[] GetAllAssetNames()
        {
            // Unity returns the lower-case asset paths the bundle was built from; this stub
            // returns each asset's object name.
            return m_Assets.ConvertAll(asset => asset.name).ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_Assets)
                {
                    PlayerLoop.DestroyNow(asset);
                }
            }
            m_Assets.Clear();
            s_Bundles.Remove(this);
            m_Destroyed = true;
        }

        private void ReadFile(string file)
        {
            if (m_Read.Add(file))
            {
                AssetReader.Read(File.ReadAllText(file), file, m_Folder != null ? Path.GetFileName(file).Replace(".asset.txt", "") : name, Resolve, roots => m_Assets.AddRange(roots));
            }
        }

        private Object Resolve(string name, Type type)
        {
            Object found = Resources.Pick(m_Assets, type, name);
            string entry = m_Folder == null ? null : Path.Combine(m_Folder, name + ".asset.txt");
            if (found == null && entry != null && !m_Read.Contains(entry) && File.Exists(entry))
            {
                ReadFile(entry);
                found = Resources.Pick(m_Assets, type, name);
            }
            for (int i = s_Bundles.Count - 1; found == null && i >= 0; i--)
            {
                found = Resources.Pick(s_Bundles[i].m_Assets, type, name);
            }
            return found ?? Resources.Load(name, type);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
