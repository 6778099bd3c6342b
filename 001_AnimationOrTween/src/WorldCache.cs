using UnityEngine;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

/// <summary>
/// This is not a MonoBehaviour, take care to instantiate this somewhere.
/// </summary>
public class WorldCache : DefinitionController<WorldData>
{
    private static WorldCache instance = null;

    public static WorldCache Instance
    {
        get
        {
            return instance;
        }
    }

    public static WorldCache Instantiate()
    {
        return instance = new WorldCache();
    }

    /// <summary>
    /// Loads the "worldList" table; like the other controllers it is not a MonoBehaviour and must
    /// be instantiated explicitly.
    /// </summary>
    private WorldCache ()
        : base ("worldList")
    {
    }
}
