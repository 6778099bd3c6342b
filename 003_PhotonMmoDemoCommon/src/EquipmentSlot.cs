namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Where an equippable is worn; read and written by name.
    /// </summary>
    public enum EquipmentSlot
    {
        Chest,
        Arms,
        Legs,
        Feet,
        Hair,
        MainHand
    }
}
