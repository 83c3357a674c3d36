// Stand-in for UnityEngine.Resources (Unity engine): art is a blank placeholder (prefabs are inactive templates); text assets are read from Resources.DataFolder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_textExtensions = { "", ".txt", ".json", ".xml", ".bytes" };
        static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        public static string DataFolder { get; set; }

        public static Object Load(string path)
        {
            Type type = path.StartsWith("Textures/") ? typeof(Texture2D)
                : path.StartsWith("Sounds/") ? typeof(AudioClip)
                : TextFile(path) != null ? typeof(TextAsset)
                : typeof(GameObject);
            return Load(path, type);
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            Object asset;
            string key = type.Name + ":" + path;
            if (s_loaded.TryGetValue(key, out asset) && asset != null) return asset;
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset))
            {
                string file = TextFile(path);
                if (file == null) return null;
                asset = new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file));
            }
            else if (type == typeof(GameObject) || type == typeof(Object))
                asset = new GameObject(name, true);
            else if (typeof(Component).IsAssignableFrom(type))
                return ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            else
                asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            s_loaded[key] = asset;
            return asset;
        }

        static string TextFile(string path)
        {
            if (DataFolder == null) return null;
            foreach (string ext in s_textExtensions)
            {
                string file = Path.Combine(DataFolder, path + ext);
                if (File.Exists(file)) return file;
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void Clear() { s_loaded.Clear(); }
    }
}
