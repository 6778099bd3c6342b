using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// One hero deck: hero instance ids by deck slot, sent as a dictionary keyed by the slot's byte.
    /// </summary>
    public class SerializableDeck
    {
        public SerializableDeck(Dictionary<object, object> serializedDeck)
        {
            Deck = new Dictionary<byte, string>();
            foreach (var entry in serializedDeck)
            {
                Deck[(byte)entry.Key] = (string)entry.Value;
            }
        }

        /// <summary>
        /// Copies the slots, so changes to the copy leave the original as it was.
        /// </summary>
        public SerializableDeck(SerializableDeck deck)
        {
            Deck = new Dictionary<byte, string>(deck.Deck);
        }

        public Dictionary<byte, string> Deck { get; private set; }

        /// <summary>
        /// Null when the slot is empty.
        /// </summary>
        public string GetInstanceIdForSlot(DeckSlot slot)
        {
            string heroInstanceId;
            Deck.TryGetValue((byte)slot, out heroInstanceId);
            return heroInstanceId;
        }

        /// <summary>
        /// A hero in no slot gives PASSIVE_ABILITY, the one slot that never holds a hero.
        /// </summary>
        public DeckSlot GetSlotForHeroInstanceId(string heroInstanceId)
        {
            foreach (var entry in Deck)
            {
                if (entry.Key != (byte)DeckSlot.PASSIVE_ABILITY && entry.Value == heroInstanceId)
                {
                    return (DeckSlot)entry.Key;
                }
            }

            return DeckSlot.PASSIVE_ABILITY;
        }

        public void SetHero(DeckSlot slot, string heroInstanceId)
        {
            Deck[(byte)slot] = heroInstanceId;
        }

        public void RemoveHero(DeckSlot slot)
        {
            Deck.Remove((byte)slot);
        }

        public Dictionary<object, object> Serialize()
        {
            var deck = new Dictionary<object, object>();
            foreach (var entry in Deck)
            {
                deck.Add(entry.Key, entry.Value);
            }

            return deck;
        }
    }
}
