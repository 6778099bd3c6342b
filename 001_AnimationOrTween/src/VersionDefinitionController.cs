/*
 * Defines a simple named record with a version number, plus a singleton controller that loads
 * those records from a platform-specific Versions asset.
 */
using System;
using Photon.MmoDemo.Common;
using UnityEngine;

[Serializable]
public class VersionDefinition : IDefinition
{
    public VersionDefinition()
    {
        // FindById never returns a record whose Id is 0.
        this.Id = 0;
        this.Name = string.Empty;
        this.Version = 0;
    }

    public int Id { get; set; }

    public string Name { get; set; }

    public int Version { get; set; }
}

/// <summary>
/// This is not a MonoBehaviour, take care to instantiate this somewhere.
/// </summary>
public class VersionDefinitionController : DefinitionController<VersionDefinition>
{
    private static VersionDefinitionController instance = null;

    public static VersionDefinitionController Instance
    {
        get
        {
            return instance;
        }
    }

    public static VersionDefinitionController Instantiate()
    {
        return instance = new VersionDefinitionController();
    }

    /// <summary>
    /// The asset name is the platform bundle directory followed by Versions, so each platform loads
    /// its own list.
    /// </summary>
    private VersionDefinitionController () 
        : base (Util.BundlePlatformDirectory + "Versions")
    {
    }
}
