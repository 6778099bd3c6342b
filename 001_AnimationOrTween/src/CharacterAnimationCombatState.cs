/// <summary>
/// Two-state flag for whether a character animates in or out of combat.
/// </summary>
public enum CharacterAnimationCombatState
{
    NotInCombat,
    InCombat
}
