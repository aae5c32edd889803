// Stand-in for the Unity engine (assembly UnityEngine): assets and stored settings. Text assets are the .csv and .yaml
// files of the Resources folder beside the program; other assets (prefabs) are the objects a host registers under a path.
// PlayerPrefs live in memory.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public class TextAsset : Object {
        public TextAsset(string text) {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class Resources {
        private static readonly string[] textExtensions = { ".csv", ".yaml" };
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>The host makes an object an asset under a path; a game object leaves the scene to become a prefab.</summary>
        public static void Register(string path, Object asset) {
            if (asset is GameObject go) Engine.MakeAsset(go);
            registered[path] = asset;
        }

        /// <summary>The asset at a path under Resources, without extension; null if there is none of that type.</summary>
        public static T Load<T>(string path) where T : Object {
            if (registered.TryGetValue(path, out Object asset)) return asset as T;
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string extension in textExtensions) {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    public static class PlayerPrefs {
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) {
            return ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) {
            ints[key] = value;
        }
    }
}
