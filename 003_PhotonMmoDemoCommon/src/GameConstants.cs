/*
 * Shared static tuning values for combat ranges, timings, threat, guilds, leaderboards, player
 * names, decks and disconnect codes. They are static readonly rather than const, so other
 * assemblies read the values at run time instead of compiling them in. Two Sqr values are computed
 * by squaring a plain range: 12.5 gives 156.25, and 3 gives 9.
 */
using System;

namespace Photon.MmoDemo.Common
{
    public static class GameConstants
    {
        public static readonly float ThrowRange = 12.5f;
        public static readonly float SqrMoveToPointRange = 0.05f;
        public static readonly float SqrUnarmedAttackRange = 9f;
        /// <summary>
        /// This line must stay below ThrowRange. Static field initializers run in textual order, so
        /// if it moved above, it would square the default 0.
        /// </summary>
        public static readonly float SqrThrowRange = ThrowRange * ThrowRange;
        public static readonly float FriendlyNpcInteractionRange = 3;
        /// <summary>
        /// Same ordering rule as SqrThrowRange: FriendlyNpcInteractionRange must be initialized
        /// first.
        /// </summary>
        public static readonly float SqrFriendlyNpcInteractionRange = FriendlyNpcInteractionRange * FriendlyNpcInteractionRange;
        public static readonly float ThrowSpeed = 15f;
        public static readonly float MinInteractableRange = 2f;
        public static readonly float SpawnTime = 1f;

        public static readonly int MaxNumAoeTargets = 5;
        public static readonly int SwingTimeMs = 250;

        public static readonly int StunThreatAmount = 50;
        public static readonly int SlowThreatAmount = 25;
        public static readonly int DefaultThreatAmount = 1;

        public static readonly float CurrentThreatTargetBias = 1.05f;

        public static readonly int maxViewableLogInBonuses = 4;

        public static readonly int MaxGuildSize = 100;
        public static readonly int GuildsToShow = 50;

        public static readonly int MaxLeaderboardEntriesToRetrieve = 64;

        public static readonly float PlayerMaxSpeed = 5f;

        public static readonly int GlobalCooldownTimeMs = 1000;

        public static readonly double AggroTextApplyPercentage = 0.25;

        public static readonly int MaxLeaderboardItemsPerPage = 20;

        public static readonly int DisconnectNoServer = 1177;
        public static readonly int DisconnectUserAlreadyConnected = 1178;

        public static readonly int WorldFinishedUIDelayInMS = 6000;

        public static readonly int RedisLockTimeout = 10000;

        public static readonly int SummoningCrystalsConsumeLimit = 10;

        public static readonly int PlayerNameMinLength = 3;
        public static readonly int PlayerNameMaxLength = 15;

        public static readonly int MaxDecks = 5;
        public static readonly int MaxSummonSlots = 3;

        /// <summary>
        /// Counts the names of the Affinity enum when the class is initialized, so adding an
        /// Affinity member changes this value without an edit here.
        /// </summary>
        public static readonly int AffinityCount = Enum.GetNames(typeof(Affinity)).Length;
    }

}
