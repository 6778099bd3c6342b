/*
 * Converts the player's account to and from the wire dictionary. The dictionary constructor reads
 * each key through Read, which checks that the key is present and has the exact type, logs any
 * mismatch and returns the type's default. For list entries the default becomes an empty array, so
 * the hero, summon and deck lists are never null. Each list element becomes its own Serializable
 * type, and Serialize writes the same keys back with lists as arrays, the shapes the constructor
 * expects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The player's account as the server sends it: name and id, heroes, decks, summoning slots,
    /// currency and progress. A missing or mistyped entry is reported through logError and left at
    /// its default, so one bad entry does not lose the rest.
    /// </summary>
    public class SerializableUser
    {
        /// <summary>
        /// Starts every list empty so that Serialize and GetHeroByInstanceId can run on a fresh
        /// user; strings stay null and numbers 0.
        /// </summary>
        public SerializableUser()
        {
            Heroes = new List<SerializableHero>();
            CrystalSummons = new List<SerializableCrystalSummon>();
            Decks = new List<SerializableDeck>();
            CompletedTutorials = new List<string>();
        }

        public SerializableUser(Dictionary<object, object> serializedUser, Action<string> logError)
        {
            // Shared reader for the three object lists. Read logs an entry that is missing or not
            // a Dictionary<object, object>[] and returns null, and the ?? turns that into an empty
            // array so the Select below yields an empty list.
            Func<string, Dictionary<object, object>[]> list = key => Read<Dictionary<object, object>[]>(serializedUser, key, logError) ?? new Dictionary<object, object>[0];
            UserID = Read<string>(serializedUser, SerializationKeys.UserId, logError);
            UserName = Read<string>(serializedUser, SerializationKeys.UserName, logError);
            Heroes = list(SerializationKeys.Heroes).Select(x => new SerializableHero(x)).ToList();
            CrystalSummons = list(SerializationKeys.CrystalSummons).Select(x => new SerializableCrystalSummon(x)).ToList();
            // Each deck entry goes through SerializableDeck, which casts every key to byte and
            // every value to string.
            Decks = list(SerializationKeys.Decks).Select(x => new SerializableDeck(x)).ToList();
            // Read<int> accepts only a boxed int; a long or short under this key is logged and the
            // value is left at 0.
            MaxHeroListSize = Read<int>(serializedUser, SerializationKeys.MaxHeroListSize, logError);
            SelectedDeck = Read<int>(serializedUser, SerializationKeys.SelectedDeck, logError);
            SummonSlotsUnlocked = Read<int>(serializedUser, SerializationKeys.SummonSlotsUnlocked, logError);
            SoftCurrencyAmount = Read<int>(serializedUser, SerializationKeys.SoftCurrencyAmount, logError);
            EventPoints = Read<int>(serializedUser, SerializationKeys.EventPoints, logError);
            HighestDifficultyCompleted = Read<int>(serializedUser, SerializationKeys.HighestDifficultyCompleted, logError);
            // The entry must be exactly a string[]. An object[] of strings fails the type check,
            // the error is logged and the result is an empty list.
            CompletedTutorials = (Read<string[]>(serializedUser, SerializationKeys.CompletedTutorials, logError) ?? new string[0]).ToList();
        }

        public string UserID { get; set; }

        public string UserName { get; set; }

        public List<SerializableHero> Heroes { get; set; }

        /// <summary>
        /// One entry per summoning slot, in slot order.
        /// </summary>
        public List<SerializableCrystalSummon> CrystalSummons { get; set; }

        /// <summary>
        /// The decks in deck-index order; SelectedDeck indexes this list.
        /// </summary>
        public List<SerializableDeck> Decks { get; set; }

        /// <summary>
        /// This index is not checked against Decks.Count here or in the constructor.
        /// </summary>
        public int SelectedDeck { get; set; }

        public int MaxHeroListSize { get; set; }

        public int SummonSlotsUnlocked { get; set; }

        public int SoftCurrencyAmount { get; set; }

        public int EventPoints { get; set; }

        /// <summary>
        /// The highest EventDifficulty completed, as an int.
        /// </summary>
        public int HighestDifficultyCompleted { get; set; }

        public List<string> CompletedTutorials { get; set; }

        /// <summary>
        /// Null when the user has no hero with that instance id.
        /// </summary>
        public SerializableHero GetHeroByInstanceId(string heroInstanceId)
        {
            // List.Find scans in order and returns the first hero whose id matches.
            return Heroes.Find(x => x.HeroInstanceId == heroInstanceId);
        }

        public Dictionary<object, object> Serialize()
        {
            // Lists go out as arrays: Dictionary<object, object>[] for the object lists and
            // string[] for tutorials. These are the exact types the constructor's Read calls test
            // for.
            return new Dictionary<object, object>
            {
                { SerializationKeys.UserId, UserID },
                { SerializationKeys.UserName, UserName },
                { SerializationKeys.Heroes, Heroes.Select(x => x.Serialize()).ToArray() },
                { SerializationKeys.CrystalSummons, CrystalSummons.Select(x => x.Serialize()).ToArray() },
                { SerializationKeys.Decks, Decks.Select(x => x.Serialize()).ToArray() },
                { SerializationKeys.MaxHeroListSize, MaxHeroListSize },
                { SerializationKeys.SelectedDeck, SelectedDeck },
                { SerializationKeys.SummonSlotsUnlocked, SummonSlotsUnlocked },
                { SerializationKeys.SoftCurrencyAmount, SoftCurrencyAmount },
                { SerializationKeys.EventPoints, EventPoints },
                { SerializationKeys.HighestDifficultyCompleted, HighestDifficultyCompleted },
                { SerializationKeys.CompletedTutorials, CompletedTutorials.ToArray() }
            };
        }

        private static T Read<T>(Dictionary<object, object> serializedUser, string key, Action<string> logError)
        {
            object value;
            // A key that is present with a null value also fails the is test, so it is logged the
            // same way as a missing key.
            if (serializedUser.TryGetValue(key, out value) && value is T)
            {
                return (T)value;
            }

            logError("SerializableUser: " + key + " is missing or not a " + typeof(T).Name);
            // For reference types default is null, which is why the callers that read arrays add a
            // ?? fallback.
            return default(T);
        }

        /// <summary>
        /// SoftCurrencyAmount travels under "SoftCurrency", not under its property name. The same
        /// constants drive both the constructor and Serialize.
        /// </summary>
        private static class SerializationKeys
        {
            public const string UserId = "UserId";
            public const string UserName = "UserName";
            public const string Heroes = "Heroes";
            public const string CrystalSummons = "CrystalSummons";
            public const string Decks = "Decks";
            public const string MaxHeroListSize = "MaxHeroListSize";
            public const string SelectedDeck = "SelectedDeck";
            public const string SummonSlotsUnlocked = "SummonSlotsUnlocked";
            public const string SoftCurrencyAmount = "SoftCurrency";
            public const string EventPoints = "EventPoints";
            public const string HighestDifficultyCompleted = "HighestDifficultyCompleted";
            public const string CompletedTutorials = "CompletedTutorials";
        }
    }
}
