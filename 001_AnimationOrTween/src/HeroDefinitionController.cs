/*
 * Singleton holder for hero definitions from the "Heroes" asset, sorted by Id; Instance is null
 * until Instantiate runs, and each call replaces any earlier instance.
 */
using Photon.MmoDemo.Common;

public class HeroDefinitionController : DefinitionController<HeroDefinition>
{
    private static HeroDefinitionController instance = null;

    public static HeroDefinitionController Instance
    {
        get
        {
            return instance;
        }
    }

    public static HeroDefinitionController Instantiate()
    {
        return instance = new HeroDefinitionController();
    }

    private HeroDefinitionController()
        : base("Heroes")
    {
    }
}
