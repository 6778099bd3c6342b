using System;
using Photon.MmoDemo.Common;

[Serializable]
public sealed class BundledAsset {
    public int Id;

    public string FileGuid;

    public string AssetName;
}
