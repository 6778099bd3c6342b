/*
 * Singleton holder for in-app purchase definitions from "IAPDefinitions", with an added lookup by
 * store product id.
 */
using System;
using System.Linq;
using Photon.MmoDemo.Common;

public class IAPDefinitionController : DefinitionController<IAPDefinition>
{
    private static IAPDefinitionController instance = null;

    public static IAPDefinitionController Instance
    {
        get
        {
            return instance;
        }
    }

    public static IAPDefinitionController Instantiate()
    {
        return instance = new IAPDefinitionController();
    }

    private IAPDefinitionController()
        : base("IAPDefinitions")
    {
    }

    public IAPDefinition FindByProductId(string productId)
    {
        if (!Complete)
        {
            throw new InvalidOperationException("Illegal access of incomplete definition");
        }
        // A failed load leaves Definitions null, so this returns null instead of throwing.
        if (this.Definitions == null)
        {
            return null;
        }

        // Linear scan; the first definition whose GoogleProductId matches exactly wins, otherwise
        // the result is null.
        return this.Definitions.FirstOrDefault(def => def.GoogleProductId == productId);
    }
}
