using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// Lazily created singleton. The first access subscribes to UserInfoReceived, so
/// GameController.Instance.Game must exist by then.
/// </summary>
public sealed class DeckManager {
    private static DeckManager instance = null;

    // dictionary with int representing deck index and deck data
    // not in common code b/c it has unity stuff in it
    private readonly Dictionary<int, DeckData> decks = new Dictionary<int, DeckData>();

    public int currentDeckIndex { get; private set; }

    public SerializableUser userData { get; private set; }

    public static DeckManager Instance {
        get {
            if (instance == null) {
                instance = new DeckManager();
            }

            return instance;
        }
    }

    private DeckManager() {
        currentDeckIndex = 0;
        // Each UserInfoReceived event rebuilds all decks through Init.
        GameController.Instance.Game.ServerEvents.UserInfoReceived += HandleUserInfoReceived;
    }

    private void HandleUserInfoReceived(SerializableUser userData) {
        Init(userData);
    }

    /// <summary>
    ///   initializes with user data.  probably it expects the userdata coming in from the server
    /// </summary>
    /// <param name="userData">
    ///   Serializable user data to initialize from
    /// </param>
    public bool Init(SerializableUser userData = null) {
        // A null argument falls back to the user information GameController already holds.
        this.userData = userData ?? GameController.Instance.UserInformation;

        currentDeckIndex = this.userData.SelectedDeck;

        decks.Clear();
        // Deck indexes follow the order of userData.Decks, starting at 0.
        var deckIndex = 0;
        foreach (var deck in this.userData.Decks) {
            var d = new DeckData();
            d.Init(this.userData, deck);
            decks.Add(deckIndex, d);
            deckIndex++;
        }

        // Returns false when the selected index has no deck, but currentDeckIndex is still set to
        // it.
        if (!decks.ContainsKey(currentDeckIndex)) {
            return false;
        }
        return true;
    }

    /// <summary>
    ///   Sets the current deck index to the deck parameter if it's a valid deck.
    /// </summary>
    /// <returns>
    ///   Returns the DeckData of the new deck or of the old if it was invalid.
    /// </returns>
    /// <param name="deckIndex">
    ///   The new deck index is to be.
    /// </param>
    public DeckData SetCurrentDeckIndex(int deckIndex) {
        if (deckIndex != currentDeckIndex) {
            var deck = GetDeck(deckIndex);
            if (IsDeckValid(deck)) {
                currentDeckIndex = deckIndex;
            }
        }

        // Throws KeyNotFoundException if the current index has no deck, for example after Init
        // returned false.
        return decks[currentDeckIndex];
    }

    /// <summary>
    ///   Iterate to the next deck (up to the maximum).
    /// </summary>
    public void NextDeck() {
        // Wraps at MaxDecks without checking that a deck exists. With MaxDecks 5, index 4 goes to
        // 0.
        currentDeckIndex++;
        if (currentDeckIndex > GameConstants.MaxDecks - 1) {
            currentDeckIndex = 0;
        }
    }

    /// <summary>
    ///   Iterate to the previous deck (down to 0).
    /// </summary>
    public void PrevDeck() {
        currentDeckIndex--;
        if (currentDeckIndex < 0) {
            currentDeckIndex = GameConstants.MaxDecks - 1;
        }
    }

    /// <summary>
    ///   Has the DeckManager find the next valid deck and set currentdeck index.
    /// </summary>
    public void NextValidDeck() {
        var numValidDecks = GetNumValidDecks();
        // Needs at least two valid decks. Stepping first and then testing, the loop reaches a
        // different valid deck within MaxDecks steps.
        if (numValidDecks <= 1) {
            return;
        }

        var failsafe = userData.Decks.Count;
        while (failsafe > 0) {
            currentDeckIndex++;
            if (currentDeckIndex > GameConstants.MaxDecks - 1) {
                currentDeckIndex = 0;
            }

            var newDeck = GetDeck(currentDeckIndex);
            if (IsDeckValid(newDeck)) {
                break;
            }
        }

    }

    /// <summary>
    ///   Has the DeckManager find the previous valid deck and set currentdeck index.
    /// </summary>
    public void PrevValidDeck() {
        // Same rule as NextValidDeck, but stepping down and wrapping to MaxDecks - 1.
        var numValidDecks = GetNumValidDecks();
        if (numValidDecks <= 1) {
            return;
        }
        var failsafe = userData.Decks.Count;
        while (failsafe > 0) {
            currentDeckIndex--;
            if (currentDeckIndex < 0) {
                currentDeckIndex = GameConstants.MaxDecks - 1;
            }
            var newDeck = GetDeck(currentDeckIndex);
            if (IsDeckValid(newDeck)) {
                break;
            }
        }

    }

    /// <summary>
    ///   Just returns 0 if none available.  Leader always resides in slot 0, so that's what we're looking for.
    /// </summary>
    public int GetNumValidDecks() {
        var numValidDecks = 0;
        foreach (var entry in decks) {
            var deck = entry.Value.deck;
            if (IsDeckValid(deck)) {
                numValidDecks++;
            }
        }

        return numValidDecks;
    }

    /// <summary>
    ///   Gets the DeckData for the current Deck Index.
    /// </summary>
    public DeckData GetCurrentDeckData() {
        return GetDeckDataForDeckIndex(currentDeckIndex);
    }

    /// <summary>
    ///   Gets the DeckData for the given Deck Index.
    /// </summary>
    /// <param name="deckIndex">
    ///   0-based deck index
    /// </param>
    public DeckData GetDeckDataForDeckIndex(int deckIndex) {
        // Returns null for an unknown index. The error is logged only outside the tutorial
        // dungeon.
        if (decks.ContainsKey(deckIndex)) {
            return decks[deckIndex];
        }
        if (GameController.Instance.Game.IsTutorialDungeon == false) {
            Debug.LogError("Could not find deck in deck manager! Deck index: " + deckIndex + " IsTutorialDungeon = " +
                           GameController.Instance.Game.IsTutorialDungeon);
        }

        return null;
    }

    /// <summary>
    ///   Mostly used to update deck stats after using items.
    /// </summary>
    public void RecalculateCurrentDeckStats() {
        // Recomputes from GameController's latest user information, but keeps the deck held here.
        GetCurrentDeckData().Init(GameController.Instance.UserInformation, GetCurrentDeckData().deck);
    }

    /// <summary>
    ///   Private, used internally to iterate and keep track of deck indexes.
    /// </summary>
    /// <returns>
    ///   The deck.
    /// </returns>
    /// <param name='deckIndex'>
    ///   Deck index.
    /// </param>
    private SerializableDeck GetDeck(int deckIndex) {
        // An out-of-range index logs an error and gives null, which IsDeckValid treats as invalid.
        if (deckIndex < 0 || deckIndex >= GameConstants.MaxDecks) {
            Debug.LogError("Trying to index deck " + deckIndex + " but there can only be a total of " +
                           GameConstants.MaxDecks);
            deckIndex = 0;
            return null;
        }

        if (decks.ContainsKey(deckIndex)) {
            return decks[deckIndex].deck;
        }
        return null;
    }

    /// <summary>
    /// Gets whether the deck is valid.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is valid the specified deck; otherwise, <c>false</c>.
    /// </returns>
    /// <param name='deck'>
    /// Deck.
    /// </param>
    private static bool IsDeckValid(SerializableDeck deck) {
        // Valid means non-null with a non-empty leader instance id. Other slots are not checked.
        if (deck == null) {
            return false;
        }
        return string.IsNullOrEmpty(deck.GetInstanceIdForSlot(DeckSlot.LEADER)) == false;
    }

    /// <summary>
    /// Finds the index of the deck that contains the hero provided.
    /// Note:  This does NOT update current deck index, you'll need to do that.
    /// </summary>
    /// <returns>
    /// The deck index for hero instance.
    /// </returns>
    /// <param name='heroInstanceId'>
    /// Hero instance identifier.
    /// </param>
    private int FindDeckIndexForHeroInstance(string heroInstanceId) {
        foreach (var entry in decks) {
            var slotId = entry.Value.deck.GetSlotForHeroInstanceId(heroInstanceId);
            // A PASSIVE_ABILITY result is treated as the hero not being in this deck.
            if (slotId != DeckSlot.PASSIVE_ABILITY) {
                return entry.Key;
            }
        }

        // -1 means no deck holds the hero.
        return -1;
    }

    /// <summary>
    /// Determines whether this hero is in any deck.  Should only be used for the HeroManagement graying out of
    /// deck X buttons when you're trying to put a hero in a deck that already has him in it.
    /// Not to be used as a metric for whether it's ok to delete a hero - because it's not in the dungeon deck YET
    /// which is causing some issues.  so just compare it to their dungeon deck.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is in any deck the specified heroInstanceId; otherwise, <c>false</c>.
    /// </returns>
    /// <param name='heroInstanceId'>
    /// Hero instance identifier.
    /// </param>
    public bool IsHeroInAnyDeck(string heroInstanceId) {
        var deckIndex = FindDeckIndexForHeroInstance(heroInstanceId);

        return deckIndex > -1;
    }
}
