/*
 * Singleton holder for inventory item definitions from "InventoryItems"; each call to Instantiate
 * replaces Instance.
 */
using Photon.MmoDemo.Common;

public class InventoryItemDefinitionController : DefinitionController<InventoryItemDefinition>
{
    private static InventoryItemDefinitionController instance = null;

    public static InventoryItemDefinitionController Instance
    {
        get
        {
            return instance;
        }
    }

    public static InventoryItemDefinitionController Instantiate()
    {
        return instance = new InventoryItemDefinitionController();
    }

    /// <summary>
    /// The action effect types are passed as extra types for parsing the XML fallback file.
    /// </summary>
    private InventoryItemDefinitionController ()
        : base ("InventoryItems", Util.ActionEffectTypes)
    {
    }
}
