/*
 * Singleton holder for spell definitions from "Spells"; each call to Instantiate replaces
 * Instance.
 */
using Photon.MmoDemo.Common;

public class SpellDefinitionController : DefinitionController<SpellDefinition>
{
    private static SpellDefinitionController instance = null;

    public static SpellDefinitionController Instance
    {
        get
        {
            return instance;
        }
    }

    public static SpellDefinitionController Instantiate()
    {
        return instance = new SpellDefinitionController();
    }

    /// <summary>
    /// Action effect types are passed as extra types for parsing the XML fallback.
    /// </summary>
    private SpellDefinitionController ()
        : base ("Spells", Util.ActionEffectTypes)
    {
    }
}
