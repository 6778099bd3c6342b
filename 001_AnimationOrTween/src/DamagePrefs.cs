/// <summary>
/// PlayerPrefs keys of the damage display options.
/// </summary>
public static class DamagePrefs
{
    /// <summary>
    /// 1 (the default) shows damage numbers; the key OptionsPanel's toggle writes.
    /// </summary>
    public const string DamageNumbersEnabled = ClientConstants.DamageNumbersPrefsKey;
}
