// Stand-in for the Unity engine (UnityEngine): asset bundles as plain holders of their assets (nothing is downloaded
// or decoded here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A bundle of named assets (the first is the main asset); nothing is downloaded here, so it holds none.</summary>
    public class AssetBundle : Object
    {
        private readonly List<Object> assets = new List<Object>();

        public Object mainAsset
        {
            get { return this.assets.Count > 0 ? this.assets[0] : null; }
        }

        public bool Contains(string name)
        {
            return this.Load(name) != null;
        }

        public Object Load(string name)
        {
            return this.assets.Find(a => a != null && a.name == name);
        }

        public Object[] LoadAll()
        {
            return this.assets.FindAll(a => a != null).ToArray();
        }

        /// <summary>Done at once.</summary>
        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            Object asset = this.assets.Find(a => a != null && a.name == name && type.IsInstanceOfType(a));
            return new AssetBundleRequest(asset);
        }

        /// <summary>Empties the bundle; with unloadAllLoadedObjects the loaded assets are destroyed as well.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in this.assets)
                {
                    DestroyImmediate(asset, true);
                }
            }
            this.assets.Clear();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
            this.done = true;
        }

        public Object asset { get; private set; }
    }
}
