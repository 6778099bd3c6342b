/// <summary>
/// Weapon position: derived from world type, forced sheathed, or forced into hands.
/// </summary>
public enum WeaponPlacement
{
    DetermineFromWorldType,
    ForceSheathed,
    ForceHands
}
