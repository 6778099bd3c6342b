namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The slots of a hero deck, keyed by byte in SerializableDeck.Deck. LEADER and Active are
    /// other spellings of Leader: the leader is the hero the player plays. PASSIVE_ABILITY holds
    /// the deck's passive spell, never a hero.
    /// </summary>
    public enum DeckSlot : byte
    {
        Leader = 0,
        LEADER = Leader,
        Active = Leader,
        Supporter1 = 1,
        Supporter2 = 2,
        Supporter3 = 3,
        PASSIVE_ABILITY = 4
    }
}
