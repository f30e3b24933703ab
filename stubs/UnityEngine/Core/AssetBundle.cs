// Stand-in for UnityEngine.AssetBundle (Unity engine, absent here): a bundle file is a list of assets in the plain asset format (README.md); a bundle folder holds one such file per asset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private List<Object> m_Assets = new List<Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            bool folder = Directory.Exists(path);
            if (!folder && !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(path) };
            string[] files = folder ? Directory.GetFiles(path, "*.asset.txt", SearchOption.AllDirectories) : new[] { path };
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                AssetReader.Read(File.ReadAllText(file), file, folder ? Path.GetFileName(file).Replace(".asset.txt", "") : bundle.name, bundle.Resolve, roots => bundle.m_Assets.AddRange(roots));
            }
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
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
            m_Destroyed = true;
        }

        private Object Resolve(string name, Type type)
        {
            return Resources.Pick(m_Assets, type, name) ?? Resources.Load(name, type);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
