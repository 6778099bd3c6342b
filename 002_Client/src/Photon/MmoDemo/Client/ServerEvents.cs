/*
 * Turns decoded server messages into C# events that the rest of the client subscribes to, grouped
 * by area: connection and login, the world, inventory and purchases, heroes and decks,
 * achievements and inbox, game events and leaderboards, guilds, and social. Most events have a
 * public raiser that invokes the event once with the values it was given, synchronously on the
 * caller's thread, so handlers run in subscription order before the raiser returns. The class
 * keeps no state between calls; its only fields are the event delegates. A few raisers convert a
 * value or wrap several values in an arguments object first.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Common;

namespace Photon.MmoDemo.Client
{
    /// <summary>
    /// What the server told the client, as events the game subscribes to. The game-state strategies
    /// and Game call the raisers (OnX, and UpdateDeck), each raising its event with what it was
    /// given; a raiser with no subscriber does nothing.
    /// </summary>
    public class ServerEvents
    {
        #region Connection and login

        /// <summary>
        /// Game started connecting to the master server.
        /// </summary>
        public event Action Loadbalance;

        /// <summary>
        /// Every raiser in this class uses this null-conditional call. The delegate field is read
        /// once, so a handler removed between a check and the call cannot cause a
        /// NullReferenceException. With no subscriber the call does nothing. An exception thrown by
        /// a handler is not caught here: it propagates to whoever called the raiser, and the
        /// event's remaining handlers are skipped.
        /// </summary>
        public void OnLoadbalance()
        {
            this.Loadbalance?.Invoke();
        }

        /// <summary>
        /// The master-server connection ended or failed; 1025 (Disconnect) is the normal end.
        /// </summary>
        public event Action<int> LoadbalanceDisconnected;

        /// <summary>
        /// Handlers get the raw number, not the StatusCode enum, so they must compare against
        /// numeric values. Disconnected below keeps the enum type.
        /// </summary>
        public void OnLoadbalanceDisconnected(StatusCode statusCode)
        {
            this.LoadbalanceDisconnected?.Invoke((int)statusCode);
        }

        /// <summary>
        /// The game server accepted the connection; authentication comes next.
        /// </summary>
        public event Action Connected;

        public void OnConnected()
        {
            this.Connected?.Invoke();
        }

        /// <summary>
        /// The connection was lost, refused or ended.
        /// </summary>
        public event Action<StatusCode> Disconnected;

        /// <summary>
        /// The raiser is named OnDisconnect, while the event is Disconnected. The status code
        /// passes through as the enum, unlike LoadbalanceDisconnected.
        /// </summary>
        public void OnDisconnect(StatusCode statusCode)
        {
            this.Disconnected?.Invoke(statusCode);
        }

        /// <summary>
        /// A reply, event or status came that no handler takes; the text says which.
        /// </summary>
        public event Action<string> UnassignedHandlerError;

        /// <summary>
        /// The message text reaches handlers as given; nothing here formats or logs it.
        /// </summary>
        public void OnUnassignedHandlerError(string message)
        {
            this.UnassignedHandlerError?.Invoke(message);
        }

        /// <summary>
        /// Any event or reply came from the game server.
        /// </summary>
        public event Action AnyServerMessageReceived;

        /// <summary>
        /// Carries no payload, so handlers learn only that traffic arrived, not what it was.
        /// </summary>
        public void OnAnyServerMessageReceived()
        {
            this.AnyServerMessageReceived?.Invoke();
        }

        /// <summary>
        /// This event and the three after it carry no data. The event itself is the refusal reason,
        /// so each case needs its own handler.
        /// </summary>
        public event Action ServicesDown;

        public void OnServicesDownReceived()
        {
            this.ServicesDown?.Invoke();
        }

        public event Action InvalidApiVersion;

        public void OnInvalidApiVersion()
        {
            this.InvalidApiVersion?.Invoke();
        }

        public event Action UserBanned;

        public void OnUserBanned()
        {
            this.UserBanned?.Invoke();
        }

        public event Action UserAlreadyConnected;

        public void OnUserAlreadyConnected()
        {
            this.UserAlreadyConnected?.Invoke();
        }

        /// <summary>
        /// Authentication succeeded: user id, user name, LCN and token.
        /// </summary>
        public event Action<string, string, string, string> Authenticated;

        /// <summary>
        /// The four strings pass in the order userId, userName, lcn, token. Because all four are
        /// strings, swapping two of them still compiles. Any change to the order must be made in
        /// the raiser and every handler together.
        /// </summary>
        public void OnGetAuthenticate(string userId, string userName, string lcn, string token)
        {
            this.Authenticated?.Invoke(userId, userName, lcn, token);
        }

        public event Action<string> ServerVersionReceived;

        public void OnGetServerVersion(string serverVersion)
        {
            this.ServerVersionReceived?.Invoke(serverVersion);
        }

        public event Action<bool> EventStartedSinceLastTimeInTown;

        /// <summary>
        /// The flag passes straight through, with no check against earlier values.
        /// </summary>
        public void OnEventStartedSinceLastTimeInTown(bool eventStarted)
        {
            this.EventStartedSinceLastTimeInTown?.Invoke(eventStarted);
        }

        /// <summary>
        /// A fresh copy of the player's account arrived.
        /// </summary>
        public event Action<SerializableUser> UserInfoReceived;

        /// <summary>
        /// The raiser and event names differ: OnGetUser raises UserInfoReceived. Every handler gets
        /// the same SerializableUser instance, so a handler that changes it changes what later
        /// handlers see.
        /// </summary>
        public void OnGetUser(SerializableUser user)
        {
            this.UserInfoReceived?.Invoke(user);
        }

        public event Action<Dictionary<object, object>> RpgStatsReceived;

        /// <summary>
        /// Keys and values are typed object, so handlers must cast them. The raiser does not read
        /// the dictionary.
        /// </summary>
        public void OnGetRpgStats(Dictionary<object, object> rpgStats)
        {
            this.RpgStatsReceived?.Invoke(rpgStats);
        }

        /// <summary>
        /// An action of the player failed; error is the server's text or a localization key.
        /// </summary>
        public event Action<string, ReturnCode> UserError;

        /// <summary>
        /// The raiser does not resolve a localization key. Handlers get the string exactly as
        /// received, with its return code.
        /// </summary>
        public void OnUserError(string error, ReturnCode returnCode)
        {
            this.UserError?.Invoke(error, returnCode);
        }

        public event Action<ReturnCode> GenericServerError;

        /// <summary>
        /// Unlike UserError, this gives only the return code and no text.
        /// </summary>
        public void OnGenericServerError(ReturnCode returnCode)
        {
            this.GenericServerError?.Invoke(returnCode);
        }

        #endregion

        #region World

        /// <summary>
        /// The world the client loaded is ready on the server; WorldEntered follows.
        /// </summary>
        public event Action<WorldLoadedEventArgs> WorldLoaded;

        /// <summary>
        /// The args object is handed on as received, not rebuilt.
        /// </summary>
        public void OnWorldLoaded(WorldLoadedEventArgs args)
        {
            this.WorldLoaded?.Invoke(args);
        }

        /// <summary>
        /// The avatar is in a world; true for the first world since connecting.
        /// </summary>
        public event Action<bool> WorldEntered;

        public void OnWorldEntered(bool startingWorld)
        {
            this.WorldEntered?.Invoke(startingWorld);
        }

        public event Action<LootDroppedEventArgs> LootDropped;

        /// <summary>
        /// Builds the LootDroppedEventArgs from the three values here. When no one subscribes, the
        /// null-conditional call skips evaluating its arguments, so no args object is allocated.
        /// The startPosition array is passed into the args as is, not copied by this code.
        /// </summary>
        public void OnLootDropped(float[] startPosition, int itemDefinitionId, int quantity)
        {
            this.LootDropped?.Invoke(new LootDroppedEventArgs(startPosition, itemDefinitionId, quantity));
        }

        public event Action<SpellCastEventArgs> SpellCast;

        public void OnSpellCast(SpellCastEventArgs args)
        {
            this.SpellCast?.Invoke(args);
        }

        public event Action<PassiveSpellCastEventArgs> PassiveSpellCast;

        /// <summary>
        /// PassiveSpellCast, PassiveSpellAuraEnter and PassiveSpellAuraEnd share
        /// PassiveSpellCastEventArgs. A handler attached to the wrong one therefore compiles and
        /// runs. Only the choice of event tells a cast, an aura entry and an aura end apart.
        /// </summary>
        public void OnPassiveSpellCast(PassiveSpellCastEventArgs args)
        {
            this.PassiveSpellCast?.Invoke(args);
        }

        public event Action<PassiveSpellCastEventArgs> PassiveSpellAuraEnter;

        public void OnPassiveSpellAuraEnter(PassiveSpellCastEventArgs args)
        {
            this.PassiveSpellAuraEnter?.Invoke(args);
        }

        public event Action<PassiveSpellCastEventArgs> PassiveSpellAuraEnd;

        public void OnPassiveSpellAuraEnd(PassiveSpellCastEventArgs args)
        {
            this.PassiveSpellAuraEnd?.Invoke(args);
        }

        public event Action<EndPassiveSpellsCastEventArgs> ConstantPartyPassiveEnd;

        /// <summary>
        /// Uses its own args type, EndPassiveSpellsCastEventArgs, unlike the three passive-spell
        /// events above.
        /// </summary>
        public void OnConstantPartyPassiveEnd(EndPassiveSpellsCastEventArgs args)
        {
            this.ConstantPartyPassiveEnd?.Invoke(args);
        }

        public event Action PlayerDied;

        public void OnPlayerDied()
        {
            this.PlayerDied?.Invoke();
        }

        /// <summary>
        /// A throw was asked for while carrying nothing.
        /// </summary>
        public event Action ThrowingNothing;

        public void OnThrowingNothing()
        {
            this.ThrowingNothing?.Invoke();
        }

        public event Action ExitTriggerEntered;

        /// <summary>
        /// ExitTriggerEntered and ExitTriggerExited carry no data. A handler that needs to know
        /// whether the avatar is inside the trigger has to track that from the order of the two
        /// events.
        /// </summary>
        public void OnExitTriggerEntered()
        {
            this.ExitTriggerEntered?.Invoke();
        }

        public event Action ExitTriggerExited;

        public void OnExitTriggerExited()
        {
            this.ExitTriggerExited?.Invoke();
        }

        public event Action<int, float[], POIType> POIAdded;

        /// <summary>
        /// A point of interest is identified by its int id. POIUpdated gives only the id and a new
        /// position, and POIRemoved gives only the id. A handler that needs the POIType later must
        /// keep the one it received here.
        /// </summary>
        public void OnPOIAdded(int id, float[] position, POIType type)
        {
            this.POIAdded?.Invoke(id, position, type);
        }

        public event Action<int, float[]> POIUpdated;

        public void OnPOIUpdated(int id, float[] position)
        {
            this.POIUpdated?.Invoke(id, position);
        }

        public event Action<int> POIRemoved;

        public void OnPOIRemoved(int id)
        {
            this.POIRemoved?.Invoke(id);
        }

        public event Action<Dictionary<object, object>> PartyMemberAdded;

        /// <summary>
        /// PartyMemberAdded, PartyMemberChanged and PartyMemberRemoved all pass the same untyped
        /// dictionary form. Only the event that fires tells added, changed and removed apart.
        /// </summary>
        public void OnPartyMemberAdded(Dictionary<object, object> memberData)
        {
            this.PartyMemberAdded?.Invoke(memberData);
        }

        public event Action<Dictionary<object, object>> PartyMemberChanged;

        public void OnPartyMemberChanged(Dictionary<object, object> memberData)
        {
            this.PartyMemberChanged?.Invoke(memberData);
        }

        public event Action<Dictionary<object, object>> PartyMemberRemoved;

        public void OnPartyMemberRemoved(Dictionary<object, object> memberData)
        {
            this.PartyMemberRemoved?.Invoke(memberData);
        }

        public event Action<List<Dictionary<object, object>>> PartyMemberDataReceived;

        /// <summary>
        /// OnGetParty raises PartyMemberDataReceived once, with the whole list, rather than one
        /// event per member.
        /// </summary>
        public void OnGetParty(List<Dictionary<object, object>> members)
        {
            this.PartyMemberDataReceived?.Invoke(members);
        }

        public event Action<List<WorldGoalInfo>> WorldGoalInfoReceived;

        public void OnGetWorldGoals(List<WorldGoalInfo> worldGoals)
        {
            this.WorldGoalInfoReceived?.Invoke(worldGoals);
        }

        public event Action<int, int> WorldGoalUpdated;

        /// <summary>
        /// Carries only the goal id and a value named current. The rest of a goal's data comes with
        /// WorldGoalInfoReceived.
        /// </summary>
        public void OnWorldGoalUpdated(int worldGoalId, int current)
        {
            this.WorldGoalUpdated?.Invoke(worldGoalId, current);
        }

        public event Action<WorldGoalsCompleteData> WorldGoalsCompleted;

        public void OnWorldGoalsCompleted(WorldGoalsCompleteData data)
        {
            this.WorldGoalsCompleted?.Invoke(data);
        }

        public event Action<RemotePlayerDataArgs> RemotePlayerDataReceived;

        /// <summary>
        /// The raiser OnGetRemotePlayerStats raises the differently named RemotePlayerDataReceived.
        /// </summary>
        public void OnGetRemotePlayerStats(RemotePlayerDataArgs args)
        {
            this.RemotePlayerDataReceived?.Invoke(args);
        }

        public event Action<ChatMessageEventArgs> ChatMessage;

        public void OnChatMessage(ChatMessageEventArgs args)
        {
            this.ChatMessage?.Invoke(args);
        }

        #endregion

        #region Inventory, purchases and summoning

        /// <summary>
        /// The whole inventory: definition ids and counts, index by index.
        /// </summary>
        public event Action<List<int>, List<int>> InventoryItemsReceived;

        /// <summary>
        /// OnInventorySet raises InventoryItemsReceived. Both lists reach every handler as the same
        /// instances, so handlers share them.
        /// </summary>
        public void OnInventorySet(List<int> itemDefinitionIds, List<int> counts)
        {
            this.InventoryItemsReceived?.Invoke(itemDefinitionIds, counts);
        }

        public event Action<List<int>, List<int>> InventoryItemsAdded;

        /// <summary>
        /// InventoryItemsAdded and InventoryItemsRemoved use the same two-list shape as the full
        /// inventory. Only the event chosen distinguishes an addition from a removal.
        /// </summary>
        public void OnInventoryItemsAdded(List<int> itemDefinitionIds, List<int> counts)
        {
            this.InventoryItemsAdded?.Invoke(itemDefinitionIds, counts);
        }

        public event Action<List<int>, List<int>> InventoryItemsRemoved;

        public void OnInventoryItemsRemoved(List<int> itemDefinitionIds, List<int> counts)
        {
            this.InventoryItemsRemoved?.Invoke(itemDefinitionIds, counts);
        }

        public event Action<int> ItemsPurchased;

        public void OnItemsPurchased(int premiumPackDefinitionId)
        {
            this.ItemsPurchased?.Invoke(premiumPackDefinitionId);
        }

        public event Action<long> PremiumCurrencyBalanceReceived;

        /// <summary>
        /// The balance is a long; narrowing it to int in a handler can overflow.
        /// </summary>
        public void OnGetPremiumCurrencyBalance(long balance)
        {
            this.PremiumCurrencyBalanceReceived?.Invoke(balance);
        }

        public event Action PremiumPackPurchaseSuccess;

        /// <summary>
        /// The success event carries no data; the failure event below carries only a return code.
        /// </summary>
        public void OnPremiumPackPurchaseSuccess()
        {
            this.PremiumPackPurchaseSuccess?.Invoke();
        }

        public event Action<ReturnCode> PremiumPackPurchaseFailure;

        public void OnPremiumPackPurchaseFailure(ReturnCode returnCode)
        {
            this.PremiumPackPurchaseFailure?.Invoke(returnCode);
        }

        public event Action<List<int>> GetIAPList;

        public void OnGetIAPList(List<int> iapIds)
        {
            this.GetIAPList?.Invoke(iapIds);
        }

        public event Action<ReturnCode> GetIAPListFailure;

        public void OnGetIAPListFailure(ReturnCode returnCode)
        {
            this.GetIAPListFailure?.Invoke(returnCode);
        }

        public event Action<string> VerifyIAPPurchaseSuccess;

        /// <summary>
        /// Both verification outcomes carry the transaction id, so a handler can match the result
        /// to the purchase it concerns. The failure event adds the reason text.
        /// </summary>
        public void OnVerifyIAPPurchaseSuccess(string transactionId)
        {
            this.VerifyIAPPurchaseSuccess?.Invoke(transactionId);
        }

        public event Action<string, string> VerifyIAPPurchaseFailure;

        public void OnVerifyIAPPurchaseFailure(string transactionId, string reason)
        {
            this.VerifyIAPPurchaseFailure?.Invoke(transactionId, reason);
        }

        public event Action<int[]> GetHeroSlotPacks;

        /// <summary>
        /// Takes an int array, where GetIAPList takes a List&lt;int&gt;. The array is passed on as
        /// is.
        /// </summary>
        public void OnGetHeroSlotPacks(int[] premiumPackDefinitionIds)
        {
            this.GetHeroSlotPacks?.Invoke(premiumPackDefinitionIds);
        }

        public event Action<ReturnCode> GetHeroSlotPacksFailed;

        public void OnGetHeroSlotPacksFailed(ReturnCode returnCode)
        {
            this.GetHeroSlotPacksFailed?.Invoke(returnCode);
        }

        public event Action<Dictionary<int, CondensedGachaPullResult>> GachaPulls;

        /// <summary>
        /// The raiser passes the dictionary through without reading its int keys or results.
        /// </summary>
        public void OnGachaPulls(Dictionary<int, CondensedGachaPullResult> results)
        {
            this.GachaPulls?.Invoke(results);
        }

        public event Action CookedSummoningCrystalOpened;

        public void OnCookedSummoningCrystalOpened()
        {
            this.CookedSummoningCrystalOpened?.Invoke();
        }

        public event Action<ReturnCode> CookedSummoningCrystalOpenFailed;

        /// <summary>
        /// The failure event is told only the return code; the success event carries nothing.
        /// </summary>
        public void OnCookedSummoningCrystalOpenFailed(ReturnCode returnCode)
        {
            this.CookedSummoningCrystalOpenFailed?.Invoke(returnCode);
        }

        public event Action<int, DateTime> DebugSpeedupCrystalSummon;

        /// <summary>
        /// The raiser is named OnDebugSpeedupCrystalSummons (plural) and raises
        /// DebugSpeedupCrystalSummon. The slot and completion DateTime pass unchanged, with no
        /// time-zone conversion here.
        /// </summary>
        public void OnDebugSpeedupCrystalSummons(int slot, DateTime completion)
        {
            this.DebugSpeedupCrystalSummon?.Invoke(slot, completion);
        }

        #endregion

        #region Heroes and decks

        public event Action<int, SerializableDeck> DeckUpdate;

        /// <summary>
        /// The only raiser here without the On prefix. It raises DeckUpdate with the deck index and
        /// deck as given.
        /// </summary>
        public void UpdateDeck(int deckIndex, SerializableDeck deck)
        {
            this.DeckUpdate?.Invoke(deckIndex, deck);
        }

        public event Action<string, int, int> AvatarUpdated;

        /// <summary>
        /// Arguments pass in the order heroInstanceId, avatarId, deckIndex. The two ints share a
        /// type, so swapping them compiles without error.
        /// </summary>
        public void OnAvatarUpdated(string heroInstanceId, int avatarId, int deckIndex)
        {
            this.AvatarUpdated?.Invoke(heroInstanceId, avatarId, deckIndex);
        }

        public event Action<SerializableUser, string> LevelUpSuccess;

        /// <summary>
        /// Success hands over the whole updated SerializableUser together with the hero's instance
        /// id. LevelUpHeroFailed gets only the return code.
        /// </summary>
        public void OnLevelUpSuccess(SerializableUser user, string heroInstanceId)
        {
            this.LevelUpSuccess?.Invoke(user, heroInstanceId);
        }

        public event Action<ReturnCode> LevelUpHeroFailed;

        public void OnLevelUpHeroFailed(ReturnCode returnCode)
        {
            this.LevelUpHeroFailed?.Invoke(returnCode);
        }

        public event Action EvolveHeroSuccess;

        /// <summary>
        /// Unlike LevelUpSuccess, EvolveHeroSuccess carries no data. Its failure event is
        /// EvolveHeroFail, raised by OnEvolveHeroFailed.
        /// </summary>
        public void OnEvolveHeroSuccess()
        {
            this.EvolveHeroSuccess?.Invoke();
        }

        public event Action<ReturnCode> EvolveHeroFail;

        public void OnEvolveHeroFailed(ReturnCode returnCode)
        {
            this.EvolveHeroFail?.Invoke(returnCode);
        }

        public event Action<SellHeroEventArgs> SellHeroSuccess;

        public void OnSellHeroSuccess(SellHeroEventArgs args)
        {
            this.SellHeroSuccess?.Invoke(args);
        }

        public event Action<ReturnCode> SellHeroError;

        /// <summary>
        /// OnSellHeroFailure raises the event named SellHeroError.
        /// </summary>
        public void OnSellHeroFailure(ReturnCode returnCode)
        {
            this.SellHeroError?.Invoke(returnCode);
        }

        public event Action PendingPlayerNameAccepted;

        public void OnPendingPlayerNameAccepted()
        {
            this.PendingPlayerNameAccepted?.Invoke();
        }

        public event Action<string, ReturnCode> PendingPlayerNameRejected;

        /// <summary>
        /// A rejection comes with a suggested name and a return code; acceptance carries nothing.
        /// </summary>
        public void OnPendingPlayerNameRejected(string suggestedName, ReturnCode returnCode)
        {
            this.PendingPlayerNameRejected?.Invoke(suggestedName, returnCode);
        }

        #endregion

        #region Achievements and inbox

        public event Action<int, int> AchievementComplete;

        /// <summary>
        /// Two ints in the order achievementId, stageIndex; swapping them would still compile.
        /// </summary>
        public void OnAchievementComplete(int achievementId, int stageIndex)
        {
            this.AchievementComplete?.Invoke(achievementId, stageIndex);
        }

        public event Action<AchievementDataReceivedEventArgs> ReceivedUserAchievementData;

        /// <summary>
        /// Wraps the list and the two time spans in AchievementDataReceivedEventArgs. As with
        /// OnLootDropped, the wrapper is created only when a handler is attached.
        /// </summary>
        public void OnGetUserAchievementData(List<ClientAchievementData> achievements, TimeSpan timeUntilNextDaily, TimeSpan timeUntilNextEvent)
        {
            this.ReceivedUserAchievementData?.Invoke(new AchievementDataReceivedEventArgs(achievements, timeUntilNextDaily, timeUntilNextEvent));
        }

        public event Action<AchievementRewardsEventArgs> ClaimAchievementRewardSuccess;

        /// <summary>
        /// ClaimAchievementRewardSuccess and SkipAchievementSuccess share
        /// AchievementRewardsEventArgs. Only the event tells a claimed reward from a skipped
        /// achievement.
        /// </summary>
        public void OnClaimAchievementRewardSuccess(AchievementRewardsEventArgs args)
        {
            this.ClaimAchievementRewardSuccess?.Invoke(args);
        }

        public event Action<ReturnCode> ClaimAchievementRewardFailure;

        public void OnClaimAchievementRewardFailure(ReturnCode returnCode)
        {
            this.ClaimAchievementRewardFailure?.Invoke(returnCode);
        }

        public event Action<AchievementRewardsEventArgs> SkipAchievementSuccess;

        public void OnSkipAchievementSuccess(AchievementRewardsEventArgs args)
        {
            this.SkipAchievementSuccess?.Invoke(args);
        }

        public event Action<ReturnCode> SkipAchievementFailure;

        public void OnSkipAchievementFailure(ReturnCode returnCode)
        {
            this.SkipAchievementFailure?.Invoke(returnCode);
        }

        /// <summary>
        /// The inbox's messages, serialized (see InboxHelper).
        /// </summary>
        public event Action<Dictionary<object, object>[]> InboxDataReceived;

        public void OnGetInboxData(Dictionary<object, object>[] messages)
        {
            this.InboxDataReceived?.Invoke(messages);
        }

        public event Action InboxDataReceivedFailed;

        /// <summary>
        /// The inbox failure event carries no return code or text.
        /// </summary>
        public void OnGetInboxDataFailed()
        {
            this.InboxDataReceivedFailed?.Invoke();
        }

        public event Action<long, long, List<int>> InboxStatusReceived;

        /// <summary>
        /// Passes two long checkpoints, last then next, followed by the list of new achievement
        /// ids. The two longs are easy to swap unnoticed.
        /// </summary>
        public void OnGetInboxStatus(long lastCheckpoint, long nextCheckpoint, List<int> newAchievementIds)
        {
            this.InboxStatusReceived?.Invoke(lastCheckpoint, nextCheckpoint, newAchievementIds);
        }

        #endregion

        #region Game events and leaderboards

        public event Action<CurrentEventDataArgs> CurrentEventDataReceived;

        public void OnGetCurrentEventData(CurrentEventDataArgs args)
        {
            this.CurrentEventDataReceived?.Invoke(args);
        }

        public event Action<int[], int[], DateTime> CurrentEventTowerDataReceived;

        /// <summary>
        /// The difficulties and numWaves arrays are handed over side by side. This raiser does not
        /// compare their lengths or convert the end date.
        /// </summary>
        public void OnGetCurrentEventTowerData(int[] difficulties, int[] numWaves, DateTime eventEndDate)
        {
            this.CurrentEventTowerDataReceived?.Invoke(difficulties, numWaves, eventEndDate);
        }

        public event Action<List<EventRewardBundle>> CurrentEventRewardDataReceived;

        public void OnGetCurrentEventRewardData(List<EventRewardBundle> rewardBundles)
        {
            this.CurrentEventRewardDataReceived?.Invoke(rewardBundles);
        }

        public event Action<List<SerializableEventInfo>> ReceivedEventInfo;

        public void OnGetEventInfo(List<SerializableEventInfo> eventInfo)
        {
            this.ReceivedEventInfo?.Invoke(eventInfo);
        }

        public event Action<BlockInformationReceivedEventArgs> EventBlockInfoReceived;

        /// <summary>
        /// OnGetEventDifficultyBlockInfo and its Failed counterpart raise EventBlockInfoReceived
        /// and EventBlockInfoReceivedFailed; the names differ.
        /// </summary>
        public void OnGetEventDifficultyBlockInfo(BlockInformationReceivedEventArgs args)
        {
            this.EventBlockInfoReceived?.Invoke(args);
        }

        public event Action EventBlockInfoReceivedFailed;

        public void OnGetEventDifficultyBlockInfoFailed()
        {
            this.EventBlockInfoReceivedFailed?.Invoke();
        }

        public event Action<List<SerializableEventDifficultyPresence>> EventPresenceReceived;

        public void OnGetEventPresence(List<SerializableEventDifficultyPresence> presence)
        {
            this.EventPresenceReceived?.Invoke(presence);
        }

        public event Action<ReturnCode> EventJoinError;

        public void OnEventJoinError(ReturnCode returnCode)
        {
            this.EventJoinError?.Invoke(returnCode);
        }

        public event Action<int, DateTime> EventBeginning;

        /// <summary>
        /// The event id and end date pass as given; no time-zone conversion happens here.
        /// </summary>
        public void OnEventBeginning(int eventId, DateTime eventEndDate)
        {
            this.EventBeginning?.Invoke(eventId, eventEndDate);
        }

        public event Action<int> EventPointsUpdated;

        public void OnEventPointsUpdated(int totalPointsEarned)
        {
            this.EventPointsUpdated?.Invoke(totalPointsEarned);
        }

        public event Action<EventDifficulty> DifficultyBlockCompleted;

        /// <summary>
        /// DifficultyBlockCompleted and DifficultyBlockUnlocked share the EventDifficulty payload;
        /// only the event tells them apart.
        /// </summary>
        public void OnDifficultyBlockCompleted(EventDifficulty difficulty)
        {
            this.DifficultyBlockCompleted?.Invoke(difficulty);
        }

        public event Action<EventDifficulty> DifficultyBlockUnlocked;

        public void OnDifficultyBlockUnlocked(EventDifficulty difficulty)
        {
            this.DifficultyBlockUnlocked?.Invoke(difficulty);
        }

        /// <summary>
        /// The next dungeon's id; 0 when there is none.
        /// </summary>
        public event Action<int> NextDungeonReceived;

        public void OnGetNextDungeon(int dungeonId)
        {
            this.NextDungeonReceived?.Invoke(dungeonId);
        }

        public event Action<int, int, int, int> LeaderboardRankUpdated;

        /// <summary>
        /// Four ints in the order leaderboardId, rankValue, rankIndex, totalRanks. A reordering
        /// compiles, so the raiser and every handler must change together.
        /// </summary>
        public void OnLeaderboardRankUpdated(int leaderboardId, int rankValue, int rankIndex, int totalRanks)
        {
            this.LeaderboardRankUpdated?.Invoke(leaderboardId, rankValue, rankIndex, totalRanks);
        }

        /// <summary>
        /// Rows by rank, and the first and last rank returned.
        /// </summary>
        public event Action<Dictionary<int, SerializableLeaderboardItem>, int[]> UserLeaderboardDataReceived;

        public void OnLeaderboardUserDataReceived(Dictionary<int, SerializableLeaderboardItem> items, int[] range)
        {
            this.UserLeaderboardDataReceived?.Invoke(items, range);
        }

        public event Action<ReturnCode> UserLeaderboardDataReceivedFailed;

        /// <summary>
        /// Raiser names put Leaderboard first (OnLeaderboardUserDataReceivedFailed), while event
        /// names put User or Guild first.
        /// </summary>
        public void OnLeaderboardUserDataReceivedFailed(ReturnCode returnCode)
        {
            this.UserLeaderboardDataReceivedFailed?.Invoke(returnCode);
        }

        public event Action<GuildLeaderboardDataReceivedEventArgs> GuildLeaderboardDataReceived;

        /// <summary>
        /// The guild leaderboard arrives wrapped in its own args type, unlike the user
        /// leaderboard's dictionary and range array.
        /// </summary>
        public void OnLeaderboardGuildDataReceived(GuildLeaderboardDataReceivedEventArgs args)
        {
            this.GuildLeaderboardDataReceived?.Invoke(args);
        }

        public event Action<ReturnCode> GuildLeaderboardDataReceivedFailed;

        public void OnLeaderboardGuildDataReceivedFailed(ReturnCode returnCode)
        {
            this.GuildLeaderboardDataReceivedFailed?.Invoke(returnCode);
        }

        #endregion

        #region Guilds

        /// <summary>
        /// A guild, its roster, and whether the player's request to join it is outstanding.
        /// </summary>
        public event Action<SerializableGuild, List<SerializableGuildMember>, bool> GuildReceived;

        public void OnGuildReceived(SerializableGuild guild, List<SerializableGuildMember> members, bool invited)
        {
            this.GuildReceived?.Invoke(guild, members, invited);
        }

        public event Action GuildReceivedFailed;

        public void OnGuildReceivedFailed()
        {
            this.GuildReceivedFailed?.Invoke();
        }

        public event Action<List<SerializableGuild>, bool> GuildListReceived;

        /// <summary>
        /// The openGuildsOnly flag is passed back with the list, so a handler can tell which kind
        /// of request the list answers.
        /// </summary>
        public void OnGuildListReceived(List<SerializableGuild> guilds, bool openGuildsOnly)
        {
            this.GuildListReceived?.Invoke(guilds, openGuildsOnly);
        }

        public event Action GuildListReceivedFailed;

        public void OnGuildListReceivedFailed()
        {
            this.GuildListReceivedFailed?.Invoke();
        }

        public event Action<SerializableGuild> GuildCreated;

        /// <summary>
        /// OnGuildCreatedSuccessful raises GuildCreated with the new guild.
        /// </summary>
        public void OnGuildCreatedSuccessful(SerializableGuild guild)
        {
            this.GuildCreated?.Invoke(guild);
        }

        /// <summary>
        /// A guild creation ended, well or not.
        /// </summary>
        public event Action<ReturnCode> GuildOperationComplete;

        public void OnGuildOperationComplete(ReturnCode returnCode)
        {
            this.GuildOperationComplete?.Invoke(returnCode);
        }

        public event Action<string, string> JoinedGuild;

        /// <summary>
        /// Passes the guild name first, then the id. Both are strings, so an order change compiles
        /// unnoticed.
        /// </summary>
        public void OnGuildJoinedSuccessful(string guildName, string guildId)
        {
            this.JoinedGuild?.Invoke(guildName, guildId);
        }

        /// <summary>
        /// The guild is private: the player's request to join awaits its admins.
        /// </summary>
        public event Action<string> JoinGuildRequestSent;

        /// <summary>
        /// Only the guild id comes here, not the name as with JoinedGuild.
        /// </summary>
        public void OnGuildJoinRequestSent(string guildId)
        {
            this.JoinGuildRequestSent?.Invoke(guildId);
        }

        public event Action GuildJoinFailed;

        public void OnGuildJoinedFailed(ReturnCode returnCode)
        {
            this.GuildJoinFailed?.Invoke();
        }

        public event Action LeaveGuildSuccessful;

        public void OnLeaveGuildSuccessful()
        {
            this.LeaveGuildSuccessful?.Invoke();
        }

        public event Action LeaveGuildFailed;

        public void OnLeaveGuildFailed()
        {
            this.LeaveGuildFailed?.Invoke();
        }

        /// <summary>
        /// An admin cannot leave the guild.
        /// </summary>
        public event Action GuildAdminLeaveFailed;

        public void OnGuildAdminLeaveFailed()
        {
            this.GuildAdminLeaveFailed?.Invoke();
        }

        /// <summary>
        /// A member joined, left, was kicked or promoted.
        /// </summary>
        public event Action GuildAdminChatMessage;

        /// <summary>
        /// Carries no data, so a handler learns only that one of these changes happened, not which
        /// one.
        /// </summary>
        public void OnGuildAdminChatMessage()
        {
            this.GuildAdminChatMessage?.Invoke();
        }

        public event Action<string[], DateTime> GuildChatMessagesReceived;

        /// <summary>
        /// The messages are plain strings, delivered with a single DateTime for the whole array.
        /// </summary>
        public void OnGuildChatMessagesReceived(string[] messages, DateTime serverTime)
        {
            this.GuildChatMessagesReceived?.Invoke(messages, serverTime);
        }

        public event Action<ReturnCode> InvitePlayerToGuildResponse;

        public void OnInvitePlayerToGuildResponse(ReturnCode returnCode)
        {
            this.InvitePlayerToGuildResponse?.Invoke(returnCode);
        }

        /// <summary>
        /// Raised by no reply of this client.
        /// </summary>
        public event Action GuildFull;

        /// <summary>
        /// Raised by no reply of this client.
        /// </summary>
        public event Action GuildNameEmpty;

        #endregion

        #region Social

        public event Action<SocialFriendsEventArgs> FacebookFriendsDataReceived;

        /// <summary>
        /// Facebook and Game Center friends share SocialFriendsEventArgs; their failure events
        /// carry neither data nor a return code.
        /// </summary>
        public void OnFacebookFriendsDataReceived(SocialFriendsEventArgs args)
        {
            this.FacebookFriendsDataReceived?.Invoke(args);
        }

        public event Action FacebookFriendsDataFailure;

        public void OnFacebookFriendsDataFailure()
        {
            this.FacebookFriendsDataFailure?.Invoke();
        }

        public event Action<SocialFriendsEventArgs> GameCenterFriendsDataReceived;

        public void OnGameCenterFriendsDataReceived(SocialFriendsEventArgs args)
        {
            this.GameCenterFriendsDataReceived?.Invoke(args);
        }

        public event Action GameCenterFriendsDataFailure;

        public void OnGameCenterFriendsDataFailure()
        {
            this.GameCenterFriendsDataFailure?.Invoke();
        }

        public event Action<ReturnCode> FacebookSocialInfoAddResponse;

        /// <summary>
        /// Adding the Facebook social info reports back only a return code.
        /// </summary>
        public void OnFacebookSocialInfoAddResponse(ReturnCode returnCode)
        {
            this.FacebookSocialInfoAddResponse?.Invoke(returnCode);
        }

        #endregion
    }
}
