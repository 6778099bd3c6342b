namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The type byte of a world item (Item.Type). Avatar is the local player's own item, Player
    /// another player's.
    /// </summary>
    public enum ItemType : byte
    {
        Avatar,
        Player,
        Character,
        Mob,
        Monster,
        NonPlayerCharacter,
        Resource,
        Destructible,
        Mushroom,
        DojoTrainingDummy
    }
}
