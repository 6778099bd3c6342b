using System;
using Photon.MmoDemo.Common;

[Serializable]
public sealed class BundledAsset {
    public int Id;

    public string FileGuid;

    public string AssetName;

    /// <summary>
    /// The asset itself, set only in the editor, where bundles can be bypassed; never stored.
    /// </summary>
    [NonSerialized, System.Xml.Serialization.XmlIgnore]
    public UnityEngine.Object Asset;

    /// <summary>
    /// The type the asset is loaded as from its bundle.
    /// </summary>
    public Type Type
    {
        // Without an asset assigned in the editor, this falls back to UnityEngine.Object.
        get { return Asset != null ? Asset.GetType() : typeof(UnityEngine.Object); }
    }
}
