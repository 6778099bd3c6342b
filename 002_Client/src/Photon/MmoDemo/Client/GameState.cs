/*
 * Defines the connection states a client can be in and the listener contract through which game
 * logic reports log output and item, combat, world-loading and interaction events to whatever
 * implements it.
 */
using System;
using System.Collections.Generic;

using ExitGames.Client.Photon;
using Photon.MmoDemo.Client.GameStateStrategies;
using Photon.MmoDemo.Common;

namespace Photon.MmoDemo.Client
{
    /// <summary>
    /// The explicit numbers 0 to 5 keep each state's value fixed even if the members are reordered.
    /// IGameLogicStrategy.State reports one of these values.
    /// </summary>
    public enum GameState
    {
        LoadBalancer = 0,
        Connected = 1,
        Disconnected = 2,
        WaitForConnect = 3,
        WorldEntered = 4,
        MigratingToServer = 5
    }

    public interface IGameListener
    {
        /// <summary>
        /// The debug and info levels each have a flag that a caller can check before logging.
        /// Warning, error and server messages have no such flag.
        /// </summary>
        bool IsDebugLogEnabled { get; }

        bool IsInfoLogEnabled { get; }

        void LogDebug(string message);

        void LogInfo(string message);

        void LogWarning(string message);

        void LogError(string message);

        /// <summary>
        /// This overload takes the exception itself rather than a formatted message.
        /// </summary>
        void LogError(Exception exception);

        void LogServerMessage(string message);

        /// <summary>
        /// The properties dictionary is keyed by object, so keys and values arrive untyped.
        /// </summary>
        void OnItemActionPerformed(Item item, Dictionary<object, object> properties);

        void OnItemStatusChanged(Item item, Dictionary<object, object> properties);

        /// <summary>
        /// Both times are given as int timestamps: the attack time and the current time.
        /// </summary>
        void OnItemAttacked(Item item, int attackTimeStamp, int currentTimeStamp);

        void OnProjectile(Item source, Item target, int modelId, float speed);

        /// <summary>
        /// The target position is passed as a float array together with a duration and a server
        /// timestamp.
        /// </summary>
        void OnItemThrown(Item item, float[] targetPos, float duration, int serverTimeStamp);

        void OnCarriableItemDropped(Item item);

        void OnEquipmentChanged(Item avatar, Dictionary<object, object> equipment);

        void OnPlayerRevived();

        void OnThrowableLanded(float[] position, int modelId);

        void OnItemDied(Item item);

        void OnItemRevived(Item item);

        /// <summary>
        /// Along with the scene and world names, the three lists name the model, armor-set and
        /// audio-set ids to cache.
        /// </summary>
        void LoadWorld(string sceneName, string worldName, List<int> modelIdsToCache, List<int> armorSetIdsToCache,
            List<int> audioSetIdsToCache);

        void OnUserMessage(string textLocalizationKey);

        void OnNewAvatarSet();

        void OnEmote(Item source, int emoteId);

        void OnInteractionList(Item source, InteractionListContext interactionListContext);

        void OnRequestInteraction(Item source, InteractionType interactionType, Dictionary<object,object> properties);

        void OnSpawnEffect(Item target, int modelId, int durationMilliseconds, int spellPowerTier);

        void OnFireableFired(Item target);

        void OnItemInteracted(Item target);

        void OnPartyTriggerUpdated(Item trigger, int numInTrigger, int numInParty);

        /// <summary>
        /// Obstacle data and active flags are passed as two separate arrays.
        /// </summary>
        void OnTempObstaclesChanged(Dictionary<object,object>[] tempObstacleData, bool[] currentlyActive);

        void OnAutoTarget(Item newTarget);

        void OnTrapTriggered(Item trap, int auxModelId);

		void OnInboxMessageReceived();
    }
}
