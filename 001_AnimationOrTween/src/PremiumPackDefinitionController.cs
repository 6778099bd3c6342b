/*
 * Singleton holder for premium pack definitions loaded from the "PremiumPacks" asset and sorted by
 * Id; Instance is null until Instantiate runs, and each call replaces it.
 */
using Photon.MmoDemo.Common;

public class PremiumPackDefinitionController : DefinitionController<PremiumPackDefinition>
{
    private static PremiumPackDefinitionController instance = null;

    public static PremiumPackDefinitionController Instance
    {
        get
        {
            return instance;
        }
    }

    public static PremiumPackDefinitionController Instantiate()
    {
        return instance = new PremiumPackDefinitionController();
    }

    private PremiumPackDefinitionController ()
        : base ("PremiumPacks")
    {
    }
}
