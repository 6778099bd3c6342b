// Stand-in for the Unity engine (UnityEngine): Resources.Load from objects the start registered under a
// resource path, else null; and TextAsset.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(byte[] bytes)
        {
            data = bytes ?? new byte[0];
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>Registers an asset under a resource path (no extension, e.g. "Music/theme"); a GameObject
        /// becomes a prefab (PlayerLoop.MakePrefab). Cleared by PlayerLoop.Reset.</summary>
        public static void Register(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if ((object)go != null)
            {
                PlayerLoop.MakePrefab(go);
            }
            registered[path] = asset;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object found;
            if (registered.TryGetValue(path, out found) && Object.Alive(found))
            {
                return systemTypeInstance.IsInstanceOfType(found) ? found : null;
            }

            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { done = true };
        }
    }
}
