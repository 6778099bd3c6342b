// Stands in for the game's server: its in-memory record of users, guilds and worlds (nothing is kept on disk).
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Common;

namespace GameServerStandIn
{
    /// <summary>
    /// What the stand-in remembers of one user: the account the client sees (SerializableUser), and
    /// beside it the premium balance, inventory, inbox, purchases, social ids, guild and achievements.
    /// </summary>
    public sealed class UserRecord
    {
        public SerializableUser User;
        public long Premium;
        public readonly Dictionary<int, int> Inventory = new Dictionary<int, int>();
        public readonly List<SerializableInboxMessage> Inbox = new List<SerializableInboxMessage>();
        public readonly List<int> RedeemedIaps = new List<int>();
        // The achievements held (one daily, two repeat or pool, the current event's) and the day the daily was handed out.
        public readonly List<SerializableAchievementData> Achievements = new List<SerializableAchievementData>();
        public DateTime DailyAchievementDay;
        // The block of each event stage run completed, once a run.
        public readonly List<int> BlocksCompleted = new List<int>();
        public readonly HashSet<string> GuildInvites = new HashSet<string>();
        public string GuildId;
        public string FacebookId;
        public string GameCenterId;
        public bool TutorialDungeonDone;
        // Revive packs bought and not yet used (ReEnterWorldInstance takes one).
        public int RevivesBought;
        public DateTime LastLogin;
        // The days with a log-in bonus, and the last of them.
        public int LogInBonusDays;
        public DateTime LastLogInBonus;

        public SerializableDeck SelectedDeck
        {
            get { return User.Decks[Math.Max(0, Math.Min(User.SelectedDeck, User.Decks.Count - 1))]; }
        }

        // The leader of the selected deck: the hero the player plays (null when the deck has none).
        public SerializableHero Leader
        {
            get { return User.GetHeroByInstanceId(SelectedDeck.GetInstanceIdForSlot(DeckSlot.Leader)); }
        }

        public bool IsInAnyDeck(string heroInstanceId)
        {
            return User.Decks.Any(d => d.GetSlotForHeroInstanceId(heroInstanceId) != DeckSlot.PASSIVE_ABILITY);
        }
    }

    /// <summary>
    /// A guild: what lists show (SerializableGuild), its members with their status, the users whose request
    /// to join is outstanding, and its chat lines (JSON, as the client's guild chat reads them).
    /// </summary>
    public sealed class GuildRecord
    {
        public SerializableGuild Info;
        public readonly Dictionary<string, Guild.MemberStatus> Members = new Dictionary<string, Guild.MemberStatus>();
        public readonly HashSet<string> Requests = new HashSet<string>();
        public readonly List<string> Chat = new List<string>();
    }

    /// <summary>
    /// A world instance: the town is one shared instance, each dungeon entered is its own.
    /// </summary>
    public sealed class World
    {
        public string Scene;
        public string InstanceId;
        public WorldType Type;
        public int WorldId;
        public EventDifficulty Difficulty;
        public int BlockId;
        public Affinity Affinity;
        public int DeckPower;
        internal readonly List<Session> Members = new List<Session>();
        // What the server placed in it (on the first entry), its goals and points of interest.
        public readonly List<Npc> Npcs = new List<Npc>();
        public readonly List<WorldGoal> Goals = new List<WorldGoal>();
        public readonly List<Poi> Pois = new List<Poi>();
        public bool Populated;
        public bool Completed;

        public bool IsTutorial
        {
            get { return Type == WorldType.Dungeon && BlockId == 0; }
        }
    }

    /// <summary>
    /// What an item placed by the server is: an enemy, the tutorial's spire (both fought), a chest, a
    /// throwable to pick up, or a townsperson to talk to.
    /// </summary>
    public enum NpcKind
    {
        Enemy,
        Spire,
        Chest,
        Throwable,
        Townsperson
    }

    /// <summary>
    /// An item the server places in a world, with its health and, for enemies, the stats ServerRpgStats
    /// gives them and the avatar they hit back.
    /// </summary>
    public sealed class Npc
    {
        public int Id;
        public ItemType Type;
        public NpcKind Kind;
        public string Name;
        public int ModelId;
        public float[] Position;
        public int Health;
        public int MaxHealth;
        public bool Aggressive;
        public bool Interactable = true;
        public int Revision = 1;
        public NpcDefinition Stats;
        // The goal its death counts toward and the point of interest it removes (0 for none).
        public int GoalId;
        public int PoiId;
        internal Session Aggro;
        internal DateTime NextAttack;

        public bool Fought
        {
            get { return Kind == NpcKind.Enemy || Kind == NpcKind.Spire; }
        }
    }

    /// <summary>
    /// One goal of a world: Current of Target done; a goal of reaching a point of interest is met there.
    /// </summary>
    public sealed class WorldGoal
    {
        public int Id;
        public string Name;
        public int Current;
        public int Target;
        public Poi Reach;
    }

    /// <summary>
    /// A point of interest shown on the player's compass.
    /// </summary>
    public sealed class Poi
    {
        public int Id;
        public float[] Position;
    }

    /// <summary>
    /// Users by login key and by id, guilds by id, and the purchases credited.
    /// </summary>
    public sealed class Store
    {
        public readonly Dictionary<string, UserRecord> ByKey = new Dictionary<string, UserRecord>();
        public readonly Dictionary<string, UserRecord> ById = new Dictionary<string, UserRecord>();
        public readonly Dictionary<string, GuildRecord> Guilds = new Dictionary<string, GuildRecord>();
        // Purchase transactions already credited: each is credited once.
        public readonly HashSet<string> RedeemedTransactions = new HashSet<string>();

        /// <summary>
        /// The user for the login key, made on first sight with what the definitions give a new player:
        /// the starting currencies, hero list size and inventory, the first hero leading the first deck,
        /// one open summoning slot.
        /// </summary>
        public UserRecord GetOrCreate(string key, GameData data)
        {
            UserRecord record;
            if (ByKey.TryGetValue(key, out record)) return record;
            var user = new SerializableUser
            {
                UserID = Guid.NewGuid().ToString(),
                UserName = string.Empty,
                MaxHeroListSize = data.Rpg.StartingHeroListSize,
                SoftCurrencyAmount = data.Rpg.StartingSoftCurrency,
                SummonSlotsUnlocked = 1
            };
            for (int i = 0; i < GameConstants.MaxSummonSlots; i++)
            {
                user.CrystalSummons.Add(new SerializableCrystalSummon { CompletionTimeStamp = new DateTime(0, DateTimeKind.Utc) });
            }

            for (int i = 0; i < GameConstants.MaxDecks; i++)
            {
                user.Decks.Add(new SerializableDeck(new Dictionary<object, object>()));
            }

            if (data.Heroes.Count > 0)
            {
                var hero = new SerializableHero { HeroDefinitionId = data.Heroes[0].Id };
                user.Heroes.Add(hero);
                user.Decks[0].SetHero(DeckSlot.Leader, hero.HeroInstanceId);
            }

            record = new UserRecord { User = user, Premium = data.Rpg.StartingPremiumCurrency };
            foreach (var item in data.Rpg.GetNewPlayerStartingInventoryDict())
            {
                record.Inventory[item.Key] = item.Value;
            }

            ByKey[key] = record;
            ById[user.UserID] = record;
            return record;
        }

        public UserRecord FindByName(string name)
        {
            return string.IsNullOrEmpty(name) ? null : ById.Values.FirstOrDefault(x => string.Equals(x.User.UserName, name, StringComparison.OrdinalIgnoreCase));
        }

        public GuildRecord GuildOf(UserRecord user)
        {
            GuildRecord guild = null;
            if (user.GuildId != null)
            {
                Guilds.TryGetValue(user.GuildId, out guild);
            }

            return guild;
        }

        public GuildRecord FindGuild(string name, string id)
        {
            GuildRecord guild;
            if (!string.IsNullOrEmpty(id) && Guilds.TryGetValue(id, out guild)) return guild;
            return string.IsNullOrEmpty(name) ? null : Guilds.Values.FirstOrDefault(x => string.Equals(x.Info.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        // Users by event points, best first (rank 1 is index 0).
        public List<UserRecord> UserRanking()
        {
            return ById.Values.OrderByDescending(x => x.User.EventPoints).ThenBy(x => x.User.UserName).ToList();
        }

        // Guilds by their members' event points, best first; sets each guild's Ranking, EventPoints and MemberCount.
        public List<GuildRecord> GuildRanking()
        {
            foreach (var guild in Guilds.Values)
            {
                guild.Info.MemberCount = guild.Members.Count;
                guild.Info.EventPoints = guild.Members.Keys.Sum(id => ById[id].User.EventPoints);
            }

            var ranking = Guilds.Values.OrderByDescending(x => x.Info.EventPoints).ThenBy(x => x.Info.Name).ToList();
            for (int i = 0; i < ranking.Count; i++)
            {
                ranking[i].Info.Ranking = i;
            }

            return ranking;
        }
    }
}
