/*
 * Singleton holder for passive spell definitions from "PassiveSpells"; each call to Instantiate
 * replaces Instance.
 */
using Photon.MmoDemo.Common;

public class PassiveSpellDefinitionController : DefinitionController<PassiveSpellDefinition>
{
    private static PassiveSpellDefinitionController instance = null;

    public static PassiveSpellDefinitionController Instance
    {
        get
        {
            return instance;
        }
    }

    public static PassiveSpellDefinitionController Instantiate()
    {
        return instance = new PassiveSpellDefinitionController();
    }

    /// <summary>
    /// Action effect types are handed on as extra types for the XML fallback parser.
    /// </summary>
    private PassiveSpellDefinitionController ()
        : base ("PassiveSpells", Util.ActionEffectTypes)
    {
    }
}
