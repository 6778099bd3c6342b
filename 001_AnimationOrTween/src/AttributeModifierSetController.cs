/*
 * Singleton definition controller for attribute modifier sets. Instance stays null until
 * Instantiate runs, and each Instantiate call replaces the stored instance with a new one.
 */
using Photon.MmoDemo.Common;


public class AttributeModifierSetController : DefinitionController<AttributeModifierSet>
{
    private static AttributeModifierSetController instance = null;

    private AttributeModifierSetController() : base("AttributeModifierSetDefinitions"){}

    public static AttributeModifierSetController Instance
    {
        get
        {
            return instance;
        }
    }

    public static AttributeModifierSetController Instantiate()
    {
        return instance = new AttributeModifierSetController();
    }
}
