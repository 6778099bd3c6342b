/// <summary>
/// Singleton holder for emote definitions loaded from the "Emotes" asset; Instance stays null until
/// Instantiate runs, and each call to Instantiate replaces it.
/// </summary>
public class EmoteDefinitionController : DefinitionController<EmoteDefinition>
{
    private static EmoteDefinitionController instance = null;

    public static EmoteDefinitionController Instance
    {
        get
        {
            return instance;
        }
    }

    public static EmoteDefinitionController Instantiate()
    {
        return instance = new EmoteDefinitionController();
    }

    private EmoteDefinitionController()
        : base("Emotes")
    {
    }
}
