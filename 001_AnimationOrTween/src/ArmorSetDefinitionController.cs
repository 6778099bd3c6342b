using Photon.MmoDemo.Common;

/// <summary>
/// Wrapper so interface functions can use the Instance properties.
/// </summary>
public class ArmorSetDefinitionController : DefinitionController<ArmorSet> {
    /// <summary>
    /// Expose instance of this singleton.
    /// </summary>
    private static ArmorSetDefinitionController instance = null;

    /// <summary>
    /// Singletons cannot be publicly constructed, but we want to keep the singleton aspect large projects, thus extention that use
    /// short hand calling.
    /// </summary>
    private ArmorSetDefinitionController()
        : base("ArmorSets") {
    }
    /// <summary>
    /// Gets the instance of this singleton.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static ArmorSetDefinitionController Instance
    {
        // Null until Instantiate has run, so callers must not read it earlier.
        get { return instance; }
    }

    /// <summary>
    /// Create instance and populate with data.
    /// </summary>
    /// <returns>
    /// instance of ArmorSetDefinitionController.
    /// </returns>
    public static ArmorSetDefinitionController Instantiate()
    {
        // Each call builds a new controller and replaces the stored one, so references taken
        // earlier keep the old object.
        return instance = new ArmorSetDefinitionController();
    }

}
