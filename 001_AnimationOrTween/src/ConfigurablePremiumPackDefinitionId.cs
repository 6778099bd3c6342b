/// <summary>
/// Ids of the premium packs the client sells by purpose rather than from a list.
/// </summary>
public enum ConfigurablePremiumPackDefinitionId
{
    /// <summary>
    /// Revives the player where they died.
    /// </summary>
    RevivePlayer = 4,
}
