using System;
using System.Collections.Generic;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using Hashtable = System.Collections.Hashtable;
using ExitGames.Client.Photon;

namespace Photon.MmoDemo.Client{
    /// <summary>
    /// Args that are passed during the RemotePlayerDataReceivedEvent event
    /// </summary>
    public sealed class RemotePlayerDataArgs : EventArgs {

        public readonly string userName;
        public readonly int heroId;
        public readonly int deckIndex;
        public readonly float attack;
        public readonly float health;
        public readonly Affinity affinityAffected;
        public readonly float affinityMod;
        public readonly bool guildFull;
        public readonly bool inviteSent;
        public readonly bool alreadyInGuild;

        /// <summary>
        /// Every key below must be present with exactly the cast type, or the indexer or an
        /// unboxing cast throws and no args are built.
        /// </summary>
        public RemotePlayerDataArgs(Dictionary<byte, object> args) {
            // A missing username entry throws here rather than leaving the field null.
            userName = (string)args[(byte)ParameterCode.Username];
            heroId = (int)args[(byte)ParameterCode.HeroId];
            deckIndex = (int)args[(byte)ParameterCode.DeckIndex];
            attack = (float)args[(byte)ParameterCode.Attack];
            health = (float)args[(byte)ParameterCode.Health];
            // Unboxes to int first, because a boxed int cannot be cast straight to the enum; a
            // value outside Affinity still converts without error.
            affinityAffected = (Affinity)(int)args[(byte)ParameterCode.Affinity];
            affinityMod = (float)args[(byte)ParameterCode.AffinityMod];
            guildFull = (bool)args[(byte)ParameterCode.GuildFull];
            inviteSent = (bool)args[(byte)ParameterCode.InviteSent];
            alreadyInGuild = (bool)args[(byte)ParameterCode.AlreadyInGuild];
        }
    }

    /// <summary>
    /// Carries one drop; fields are fixed at construction and the position array is kept by
    /// reference, not copied.
    /// </summary>
    public sealed class LootDroppedEventArgs : EventArgs {
        /* Relative to world position, starting position of loot */
        public readonly float[] startPosition;
        /* The loot's const id */
        public readonly int itemDefId;
        /* The quantity of loot to drop */
        public readonly int quantity;
        
        public LootDroppedEventArgs (float[] startPosition, int itemDefId, int quantity) {
            // Holds the caller's array, so later writes to it still show through this readonly
            // field.
            this.startPosition = startPosition;
            this.itemDefId = itemDefId;
            this.quantity = quantity;
        }
    }
    /// <summary>
    /// Args that are passed during the CurrentEventDataReceived event
    /// </summary>
    public sealed class CurrentEventDataArgs : EventArgs {

        public readonly int eventId;
        public readonly string eventName;
        public readonly int mapAssetId;

        public CurrentEventDataArgs(int eventId, string eventName, int mapAssetId) {
            this.eventId = eventId;
            this.eventName = eventName;
            this.mapAssetId = mapAssetId;
        }
    }

    /// <summary>
    /// Args that are passed during the WorldLoaded event
    /// </summary>
    public sealed class WorldLoadedEventArgs : EventArgs {

        public readonly int entityId;
        public readonly WorldType worldType;
        public readonly LogInBonusData loginBonusData;
        public readonly long nextDailyLoginBonus;

        /// <summary>
        /// Parameters arrive under new names but land in the matching fields; nextDailyLoginBonus
        /// is stored as given with no unit conversion.
        /// </summary>
        public WorldLoadedEventArgs (int entityId, WorldType newWorldType, LogInBonusData newLoginBonusData, long nextDailyLoginBonus) {
            this.entityId = entityId;
            this.worldType = newWorldType;
            this.loginBonusData = newLoginBonusData;
            this.nextDailyLoginBonus = nextDailyLoginBonus;
        }   
    }

    /// <summary>
    /// Args that are passed during the BlockInformationReceived event.
    /// </summary>
    public sealed class BlockInformationReceivedEventArgs : EventArgs {

        public readonly List<SerializableEventDifficulty> difficultyDefinitions;

        public BlockInformationReceivedEventArgs(List<SerializableEventDifficulty> difficultyDefinitions) {
            // Keeps the caller's list itself, so adding or removing definitions afterwards changes
            // what handlers see.
            this.difficultyDefinitions = difficultyDefinitions;
        }
    }

    /// <summary>
    /// Args that are passed during the Chat message received events.
    /// </summary>
    public sealed class ChatMessageEventArgs : EventArgs {

        public readonly string sender, msg, time, id;
        public readonly RedisMessageType messageType;
        public readonly Dictionary<byte, object> formatParams;

        /// <summary>
        /// Parameter order differs from field order: id and time come before msg, so positional
        /// callers must follow this signature.
        /// </summary>
        public ChatMessageEventArgs(string sender, string id, string time,  string msg, RedisMessageType messageType, Dictionary<byte,object> formatParams) {
            
            this.sender = sender;
            this.msg = msg;
            this.messageType = messageType;
            // Stored by reference and may be null; no copy is made of the format parameters.
            this.formatParams = formatParams;
            this.time = time;
            this.id = id;
        }
    }
    
    /// <summary>
    /// Args that are passed during the player's spell cast events.
    /// </summary>
    public sealed class SpellCastEventArgs : EventArgs {
        /// <summary>
        /// Keeps the caster item itself rather than its id, so handlers see its current state.
        /// </summary>
        public readonly Item caster;
        public readonly int spellId;
        public readonly int spellPowerTier;

        public SpellCastEventArgs(Item caster, int spellId, int spellPowerTier) {
            this.caster = caster;
            this.spellId = spellId;
            this.spellPowerTier = spellPowerTier;
        }
    }
    
    /// <summary>
    /// Args that are passed during the passive spell cast events.
    /// </summary>
    public sealed class PassiveSpellCastEventArgs : EventArgs {
        /// <summary>
        /// Caster and target are both item references, and nothing here forbids them being the same
        /// item.
        /// </summary>
        public readonly Item caster;
        public readonly Item target;
        public readonly int spellId;
        public readonly int spellPowerTier;

        public PassiveSpellCastEventArgs(Item caster, Item target, int spellId, int spellPowerTier) {
            this.caster = caster;
            this.target = target;
            this.spellId = spellId;
            this.spellPowerTier = spellPowerTier;
        }
    }

    /// <summary>
    /// Args that are passed during the passive spell cast event that turns off all passive spells.
    /// </summary>
    public sealed class EndPassiveSpellsCastEventArgs : EventArgs {

        /// <summary>
        /// Only the caster's id is carried, since this event turns off all passive spells for that
        /// caster.
        /// </summary>
        public readonly int casterId;
        public EndPassiveSpellsCastEventArgs(int casterId) {
            this.casterId = casterId;
        }
    }

    /// <summary>
    /// Args that are passed during a guild leaderboard data request.
    /// </summary>
    public sealed class GuildLeaderboardDataReceivedEventArgs : EventArgs {
        /// <summary>
        /// Parallel arrays: entry i of each describes the same guild, so they are expected to be
        /// the same length; nothing here checks it.
        /// </summary>
        public readonly string[] guildNames, guildIds;
        public readonly int[] guildIconIds, guildMemberCounts, guildScores, rankStats;

        public GuildLeaderboardDataReceivedEventArgs(string[] guildNames, string[] guildIds, int[] guildIconIds, int[] guildMemberCounts, int[] guildScores, int[] rankStats) { 
            // Arrays are kept by reference, not copied.
            this.guildNames = guildNames;
            this.guildIds = guildIds;
            this.guildIconIds = guildIconIds;
            this.guildMemberCounts = guildMemberCounts;
            this.guildScores = guildScores;
            this.rankStats = rankStats;
        }
    }

    /// <summary>
    /// Args that are passed after a successful sell items operation.
    /// </summary>
    public sealed class SellHeroEventArgs : EventArgs {
        /// <summary>
        /// One total for the whole sale rather than a per-item amount.
        /// </summary>
        public readonly int totalSellAmount;

        public SellHeroEventArgs(int totalSellAmount){

            this.totalSellAmount = totalSellAmount;
        }
    }

    /// <summary>
    /// Args that are passed after a successful social friend request.
    /// </summary>
    public sealed class SocialFriendsEventArgs : EventArgs {
        /// <summary>
        /// Parallel arrays indexed per friend, matching leaderboardRanks; lengths are not checked
        /// here.
        /// </summary>
        public readonly string[] socialIds, guildNames, guildIds, gameNames;
        public readonly int[] leaderboardRanks;

        public SocialFriendsEventArgs (string[] socialIds, string[] guildNames, string[] guildIds, string[] gameNames, int[] leaderboardRanks){
            this.socialIds = socialIds;
            this.guildNames = guildNames;
            this.guildIds = guildIds;
            this.gameNames = gameNames;
            this.leaderboardRanks = leaderboardRanks;
        }
    }

    /// <summary>
    /// Args that are passed after rewards for achievements are issued to clients.
    /// </summary>
    public sealed class AchievementRewardsEventArgs : EventArgs {
        public readonly List<PremiumItem> itemsEarned;
        public readonly List<int> heroesEarned;

        /// <summary>
        /// Both lists are stored as given; heroesEarned holds ids only.
        /// </summary>
        public AchievementRewardsEventArgs(List<PremiumItem> itemsEarned, List<int> heroesEarned) {
            this.itemsEarned = itemsEarned;
            this.heroesEarned = heroesEarned;
        }
    }

    /// <summary>
    /// Args that are passed after an achievement data request.
    /// </summary>
    public sealed class AchievementDataReceivedEventArgs : EventArgs {
        public readonly List<ClientAchievementData> achievements;
        /// <summary>
        /// Both intervals are computed by the sender and frozen here, so they go stale the longer a
        /// handler waits before using them.
        /// </summary>
        public readonly TimeSpan timeUntilNextDaily, timeUntilNextEvent;

        public AchievementDataReceivedEventArgs(List<ClientAchievementData> achievements, TimeSpan timeUntilNextDaily, TimeSpan timeUntilNextEvent) {
            this.achievements = achievements;
            this.timeUntilNextDaily = timeUntilNextDaily;
            this.timeUntilNextEvent = timeUntilNextEvent;
        }
    }
}
