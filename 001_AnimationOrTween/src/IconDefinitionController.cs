/*
 * Singleton holder for icon definitions from "Icons" that, once loaded, keeps the Ids of every
 * guild icon for quick enumeration.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Common;

public class IconDefinitionController : DefinitionController<IconDefinition>
{
    private static IconDefinitionController instance = null;

    public static IconDefinitionController Instance
    {
        get
        {
            return instance;
        }
    }

    public static IconDefinitionController Instantiate()
    {
        return instance = new IconDefinitionController();
    }

    private List<int> guildIconIds;
    /// <summary>
    /// GuildIconIds is null until loading finishes.
    /// </summary>
    public IEnumerable<int> GuildIconIds { get { return guildIconIds; } }

    private IconDefinitionController()
        : base("Icons")
    {
    }

    protected override void OnDefinitionsLoaded()
    {
        base.OnDefinitionsLoaded();

        // The Ids come out in ascending order because definitions are sorted by Id before this
        // hook runs.
        guildIconIds = new List<int>(Definitions.Where(x => x.IsGuildIcon).Select(x => x.Id));
    }
}
