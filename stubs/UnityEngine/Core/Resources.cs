// Stand-in for UnityEngine.Resources (Unity engine, absent here): loads the plain asset files of the Resources folder beside the executable.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal const string AssetExtension = ".asset.txt";
        private static Dictionary<string, List<string>> s_Index;
        private static readonly Dictionary<string, List<Object>> s_Loaded = new Dictionary<string, List<Object>>();

        private static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!Index.TryGetValue(Key(path), out List<string> files))
            {
                return null;
            }
            bool wantText = systemTypeInstance == typeof(TextAsset);
            foreach (bool assetFiles in new[] { !wantText, wantText })
            {
                foreach (string file in files)
                {
                    if (file.EndsWith(AssetExtension, StringComparison.OrdinalIgnoreCase) != assetFiles)
                    {
                        continue;
                    }
                    Object found = Pick(LoadFile(file), systemTypeInstance, null);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The body is empty here: nothing is unloaded, and the cache of loaded files stays as
            // it was. Unity, by contrast, releases the assets that nothing references any more.
            return new AsyncOperation();
        }

        internal static Object Pick(List<Object> assets, Type type, string name)
        {
            foreach (Object asset in assets)
            {
                if (name != null && !string.Equals(asset.name, name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (type.IsInstanceOfType(asset))
                {
                    return asset;
                }
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
                {
                    Component component = go.GetComponent(type);
                    if (component != null)
                    {
                        return component;
                    }
                }
            }
            return null;
        }

        internal static void ClearCache()
        {
            s_Index = null;
            s_Loaded.Clear();
        }

        private static List<Object> LoadFile(string file)
        {
            if (s_Loaded.TryGetValue(file, out List<Object> assets))
            {
                return assets;
            }
            string name = Path.GetFileName(file);
            if (file.EndsWith(AssetExtension, StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(0, name.Length - AssetExtension.Length);
                return AssetReader.Read(File.ReadAllText(file), file, name, Load, roots => s_Loaded[file] = roots);
            }
            var text = new TextAsset { name = Path.GetFileNameWithoutExtension(file) };
            text.bytes = File.ReadAllBytes(file);
            assets = new List<Object> { text };
            s_Loaded[file] = assets;
            return assets;
        }

        private static Dictionary<string, List<string>> Index
        {
            get
            {
                if (s_Index != null)
                {
                    return s_Index;
                }
                s_Index = new Dictionary<string, List<string>>();
                if (Directory.Exists(Folder))
                {
                    foreach (string file in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories))
                    {
                        string relative = Path.GetRelativePath(Folder, file);
                        relative = relative.EndsWith(AssetExtension, StringComparison.OrdinalIgnoreCase)
                            ? relative.Substring(0, relative.Length - AssetExtension.Length)
                            : Path.ChangeExtension(relative, null);
                        string key = Key(relative);
                        if (!s_Index.TryGetValue(key, out List<string> files))
                        {
                            s_Index[key] = files = new List<string>();
                        }
                        files.Add(file);
                    }
                }
                return s_Index;
            }
        }

        private static string Key(string path)
        {
            return path.Replace('\\', '/').Trim('/').ToLowerInvariant();
        }
    }
}
