/*
 * Handles server traffic for a client that is inside a game world, as one IGameLogicStrategy that
 * the Game object delegates to. OnEventReceive and OnOperationReturn first tell game.ServerEvents
 * that a message arrived. They then switch on the event or operation code and hand the payload to
 * a private static handler. Each handler unboxes typed values from the Photon parameter
 * dictionary, resolves items through game.Actors, and forwards the results to game.ServerEvents or
 * game.Listener. Codes the switches do not name go to the game's unexpected-event or
 * unexpected-error hooks, while OnUpdatePeer pumps the peer and SendOperation sends requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Common;
using Debug = UnityEngine.Debug;


namespace Photon.MmoDemo.Client.GameStateStrategies
{
    /// <summary>
    /// The class keeps no per-session state of its own. Every handler reads and changes only the
    /// Game passed in and that game's Actors registry, Listener, ServerEvents, Peer and Avatar. The
    /// one static scratch buffer below is the only field shared between calls.
    /// </summary>
    public class WorldEntered : IGameLogicStrategy
    {
        /// <summary>
        /// Shared instance of the strategy. The class has no instance fields, so one object can
        /// serve wherever this state is needed.
        /// </summary>
        public static readonly IGameLogicStrategy Instance = new WorldEntered();

        public GameState State
        {
            get { return GameState.WorldEntered; }
        }

        /// <summary>
        /// Dispatches a pushed event by its byte code. The any-message notice runs before the
        /// switch, so events with unknown codes still count as server activity. An unknown code
        /// then reaches game.OnUnexpectedEventReceive instead of throwing. Most handlers unbox
        /// parameters with direct casts, so a parameter boxed as the wrong type throws
        /// InvalidCastException out of this method.
        /// </summary>
        public void OnEventReceive(Game game, EventData eventData)
        {
            game.ServerEvents.OnAnyServerMessageReceived();

            switch (eventData.Code)
            {
                // The debug-message and achievement-data helpers in SharedGameLogicStrategy take
                // the complete parameter table instead of single values read here.
                case (byte)EventCode.DebugServerMessage:
                    SharedGameLogicStrategy.HandleEventDebugServerMessage(game, (Dictionary<byte, object>)eventData.Parameters);
                    break;

                case (byte)EventCode.ItemMoved:
                    HandleEventItemMoved(game, eventData);
                    break;

                case (byte)EventCode.ItemDestroyed:
                    HandleEventItemDestroyed(game, eventData);
                    break;

                case (byte)EventCode.ItemProperties:
                    HandleEventItemProperties(game, eventData);
                    break;

                case (byte)EventCode.ItemPropertiesSet:
                    HandleEventItemPropertiesSet(game, eventData);
                    break;

                case (byte)EventCode.ItemSubscribed:
                    HandleEventItemSubscribed(game, eventData);
                    break;

                case (byte)EventCode.ItemUnsubscribed:
                    HandleEventItemUnsubscribed(game, eventData);
                    break;

                case (byte)EventCode.VisualLootItemSpawned:
                    HandleEventVisualLootItemSpawned(game, eventData);
                    break;

                case (byte)EventCode.ItemActionPerformed:
                    HandleEventItemActionPerformed(game, eventData);
                    break;

                case (byte)EventCode.ItemStatusChanged:
                    HandleEventItemStatusChanged(game, eventData);
                    break;

                case (byte)EventCode.ItemAttacked:
                    HandleEventItemAttacked(game, eventData);
                    break;

                // Leaving the world is handed straight to game.SetWorldExited, with no parameters
                // read.
                case (byte)EventCode.WorldExited:
                    game.SetWorldExited();
                    break;

                case (byte)EventCode.InventorySet:
                    HandleInventorySet(game, eventData);
                    break;

                case (byte)EventCode.InventoryItemAdded:
                    HandleInventoryItemAdded(game, eventData);
                    break;

                case (byte)EventCode.InventoryItemRemoved:
                    HandleInventoryItemRemoved(game, eventData);
                    break;

                case (byte)EventCode.ItemsPurchased:
                    HandleItemsPurchased(game, eventData);
                    break;

                case (byte)EventCode.ItemThrown:
                    HandleItemThrown(game, eventData);
                    break;

                case (byte)EventCode.AttributesChanged:
                    HandleAttributesChanged(game, eventData);
                    break;

                case (byte)EventCode.HeroIdChanged:
                    HandleHeroIdChanged(game, eventData);
                    break;

                case (byte)EventCode.SpellCastEvent:
                    HandleEventSpellCast(game, eventData);
                    break;

                case (byte)EventCode.PassiveSpellCastEvent:
                    HandleEventPassiveSpellCast(game, eventData);
                    break;

                case (byte)EventCode.PassivePartyConstantEnd:
                    HandlePassivePartyConstantEnd(game, eventData);
                    break;

                case (byte)EventCode.PassiveAuraEnter:
                    HandlePassiveAuraEnter(game, eventData);
                    break;

                case (byte)EventCode.PassiveAuraEnd:
                    HandlePassiveAuraEnd(game, eventData);
                    break;

                case (byte)EventCode.PlayerDied:
                    HandleEventPlayerDied(game, eventData);
                    break;

                case (byte)EventCode.ItemDied:
                    HandleEventItemDied(game, eventData);
                    break;

                case (byte)EventCode.ThrowableLanded:
                    HandleEventThrowableLanded(game, eventData);
                    break;

                case (byte)EventCode.ItemRevived:
                    HandleEventItemRevived(game, eventData);
                    break;

                case (byte)EventCode.PartyMemberChanged:
                    HandleEventPartyMemberChanged(game, eventData);
                    break;

                case (byte)EventCode.PartyMemberAdded:
                    HandleEventPartyMemberAdded(game, eventData);
                    break;

                case (byte)EventCode.PartyMemberRemoved:
                    HandleEventPartyMemberRemoved(game, eventData);
                    break;

                case (byte)EventCode.WorldGoalsComplete:
                    HandleEventWorldGoalsComplete(game, eventData);
                    break;

                case (byte)EventCode.EventPointsUpdated:
                    HandleEventEventPointsUpdated(game, eventData);
                    break;

                case (byte)EventCode.EventBeginning:
                    HandleEventEventBeginning(game, eventData);
                    break;

                // The exit-trigger events carry nothing this client reads, so their handlers take
                // only the game.
                case (byte)EventCode.ExitTriggerEntered:
                    HandleEventExitTriggerEntered(game);
                    break;

                case (byte)EventCode.ExitTriggerExited:
                    HandleEventExitTriggerExited(game);
                    break;

                case (byte)EventCode.WorldGoalUpdated:
                    HandleEventWorldGoalUpdated(game, eventData);
                    break;

                case (byte)EventCode.Projectile:
                    HandleEventProjectile(game, eventData);
                    break;

                case (byte)EventCode.ChatMessage:
                    HandleEventChatMessage(game, eventData);
                    break;

                case (byte)EventCode.Emote:
                    HandleEventEmote(game, eventData);
                    break;

                case (byte)EventCode.InteractionList:
                    HandleEventInteractionList(game, eventData);
                    break;

                case (byte)EventCode.POIAdded:
                    HandleEventPOIAdded(game, eventData);
                    break;

                case (byte)EventCode.POIUpdated:
                    HandleEventPOIUpdated(game, eventData);
                    break;

                case (byte)EventCode.POIRemoved:
                    HandleEventPOIRemoved(game, eventData);
                    break;

                case (byte)EventCode.SpawnEffect:
                    HandleEventSpawnEffect(game, eventData);
                    break;

                case (byte)EventCode.FireableFired:
                    HandleEventFireableFired(game, eventData);
                    break;

                case (byte)EventCode.ItemInteracted:
                    HandleEventItemInteracted(game, eventData);
                    break;

                case (byte)EventCode.PartyTriggerUpdated:
                    HandleEventPartyTriggerUpdated(game, eventData);
                    break;

                case (byte)EventCode.UserMessage:
                    HandleEventUserMessage(game, eventData);
                    break;

                case (byte)EventCode.TempObstaclesChanged:
                    HandleEventTempObstaclesChanged(game, eventData);
                    break;

                case (byte)EventCode.AutoTarget:
                    HandleEventAutoTarget(game, eventData);
                    break;

                case (byte)EventCode.TrapTriggered:
                    HandleEventTrapTriggered(game, eventData);
                    break;

                case (byte)EventCode.CarriableItemDropped:
                    HandleEventCarriableItemDropped(game, eventData);
                    break;

                case (byte)EventCode.InboxMessageReceived:
                    HandleEventInboxMessageReceived(game, eventData);
                    break;

                case (byte)EventCode.UserUpdated:
                    HandleEventUserUpdated(game, eventData);
                    break;
                
                case (byte)EventCode.GachaPullResults:
                    HandleGachaPullResults(game, eventData);
                    break;
                
                case (byte)EventCode.AchievementComplete:
                    HandleAchievementComplete(game, eventData);
                    break;

                case (byte)EventCode.AchievementData:
                    SharedGameLogicStrategy.HandleAchievementData(game, (Dictionary<Byte, Object>)eventData.Parameters);
                    break;

                case (byte)EventCode.DifficultyBlockCompleted:
                    HandleDifficultyBlockCompleted(game, eventData);
                    break;

                case (byte)EventCode.DifficultyBlockUnlocked:
                    HandleDifficultyBlockUnlocked(game, eventData);
                    break;
                // Any event code not listed above is reported through the game's unexpected-event
                // hook and otherwise ignored.
                default:
                    game.OnUnexpectedEventReceive(eventData);
                    break;
            }
        }

        /// <summary>
        /// Dispatches an operation response in two stages. Successful interest-area responses
        /// finish in the first switch, and a ServicesAreDown code for any operation ends at
        /// OnServicesDownReceived. Everything else, successful or not, falls through to the second
        /// switch. The handlers there each inspect ReturnCode themselves, so each must cover its
        /// own failure codes.
        /// </summary>
        public void OnOperationReturn(Game game, OperationResponse response)
        {
            game.ServerEvents.OnAnyServerMessageReceived();

            if (response.ReturnCode == (byte)ReturnCode.Success)
            {
                switch (response.OperationCode)
                {
                    // Successful attach and detach requests need no client work; the camera moves
                    // only when the matching InterestAreaAttached or InterestAreaDetached response
                    // arrives. A failed attach or detach is not caught by this switch and ends in
                    // the default branch of the second one.
                    case (byte)OperationCode.AttachInterestArea:
                    case (byte)OperationCode.DetachInterestArea:
                        // Do nothing
                        return;
                    case (byte)OperationCode.InterestAreaAttached:
                        HandleOperationResponseInterestAreaAttached(game, response.Parameters);
                        return;
                    case (byte)OperationCode.InterestAreaDetached:
                        HandleOperationResponseInterestAreaDetached(game);
                        return;
                }
            }
            else if (response.ReturnCode == (byte)ReturnCode.ServicesAreDown)
            {
                // Handle services down response
                game.ServerEvents.OnServicesDownReceived();
                return;
            }

            switch (response.OperationCode)
            {
                case (byte)OperationCode.DebugSpeedupCrystalSummon:
                    HandleOperationResponseDebugSpeedupCrystalSummon(game, response);
                    break;

                // These six operations share one handler, so all of them report through the
                // premium-pack success and failure events. The handler never reads
                // response.OperationCode, so it cannot tell them apart.
                case (byte)OperationCode.InitiatePremiumPackPurchase:
                case (byte)OperationCode.PurchaseCrystalSummonNow:
                case (byte)OperationCode.InitiateServiceItemPurchase:
                case (byte)OperationCode.RedeemGameCenterGift:
                case (byte)OperationCode.OpenServiceItemPack:
                case (byte)OperationCode.CrystalSlotPurchased:
                    HandleOperationResponseInitiatePremiumPackPurchase(game, response);
                    break;

                // Both balance queries are read from the same PremiumCurrencyBalance parameter as
                // a long.
                case (byte)OperationCode.GetServiceItemBalance:
                case (byte)OperationCode.GetPremiumCurrencyBalance:
                    HandleOperationResponseGetPremiumCurrencyBalance(game, response);
                    break;
                case (byte)OperationCode.GetIAPList:
                    HandleOperationResponseGetIAPList(game, response);
                    break;
                case (byte)OperationCode.VerifyIAPPurchase:
                    HandleOperationResponseVerifyIAPPurchase(game, response);
                    break;

                case (byte)OperationCode.InvokeSpell:
                    HandleOperationResponseInvokeSpell(game, response);
                    break;

                case (byte)OperationCode.Interact:
                    HandleOperationResponseInteract(game, response);
                    break;

                case (byte)OperationCode.ExitDungeon:
                    HandleOperationResponseExitDungeon(game, response);
                    break;

                case (byte)OperationCode.ReEnterDungeon:
                    HandleOperationResponseReEnterDungeon(game, response);
                    break;

                case (byte)OperationCode.DebugFindDungeon:
                    HandleOperationResponseDebugFindDungeon(game, response);
                    break;

                case (byte)OperationCode.RequestInteraction:
                    HandleOperationResponseRequestInteraction(game, response);
                    break;

                case (byte)OperationCode.GetEquipmentForItem:
                    HandleOperationGetEquipment(game, response);
                    break;

                case (byte)OperationCode.GetActiveAbilities:
                    HandleOperationResponseGetActiveAbilities(game, response);
                    break;

                case (byte)OperationCode.EnterEventDungeon:
                    HandleOperationResponseEnterEvent(game, response);
                    break;

                case (byte)OperationCode.GetWorldGoals:
                    HandleOperationResponseGetWorldGoals(game, response);
                    break;

                case (byte)OperationCode.GetCurrentEventData:
                    HandleOperationResponseGetCurrentEventData(game, response);
                    break;

                case (byte)OperationCode.GetCurrentEventTowerData:
                    HandleOperationResponseGetCurrentEventTowerData(game, response);
                    break;

                case (byte)OperationCode.GetCurrentEventRewardData:
                    HandleOperationResponseGetCurrentEventRewardData(game, response);
                    break;

                case (byte)OperationCode.GetParty:
                    HandleOperationResponseGetParty(game, response);
                    break;

                case (byte)OperationCode.GetGuild:
                    HandleOperationResponseGetGuild(game, response);
                    break;

                // Top-guild and search responses share a handler, and both report through
                // OnGuildListReceived.
                case (byte)OperationCode.GetTopGuilds:
                case (byte)OperationCode.SearchGuilds:
                    HandleOperationResponseSearchGuilds(game, response);
                    break;

                case (byte)OperationCode.GetFacebookFriendsData:
                    HandleOperationResponseGetFacebookFriendsData(game, response);
                    break;

                case (byte)OperationCode.GetGameCenterFriendsData:
                    HandleOperationResponseGetGameCenterFriendsData(game, response);
                    break;

                case (byte)OperationCode.CreateGuild:
                    HandleOperationResponseCreateGuild(game, response);
                    break;

                case (byte)OperationCode.JoinGuild:
                    HandleOperationResponseJoinGuild(game, response);
                    break;

                case (byte)OperationCode.LeaveGuild:
                    HandleOperationResponseLeaveGuild(game, response);
                    break;

                case (byte)OperationCode.LeaveGuildJoinGuild:
                    HandleOperationResponseLeaveGuildJoinGuild(game, response);
                    break;

                case (byte)OperationCode.FacebookSocialInfoAdd:
                    HandleOperationFacebookSocialInfoAdd(game, response);
                    break;

                case (byte)OperationCode.GameCenterSocialInfoAdd:
                    HandleOperationGameCenterSocialInfoAdd(game, response);
                    break;

                case (byte)OperationCode.GetInboxData:
                    HandleOperationGetInboxData(game, response);
                    break;

                case (byte)OperationCode.GetInboxStatus:
                    HandleOperationGetInboxStatus(game, response);
                    break;

                case (byte)OperationCode.InboxMessageMarkAsRead:
                    HandleOperationInboxMessageMarkAsRead(game, response);
                    break;

                case (byte)OperationCode.InboxMessageSend:
                    HandleOperationInboxMessageSend(game, response);
                    break;

                case (byte)OperationCode.InboxMessageDelete:
                    HandleOperationInboxMessageDelete(game, response);
                    break;

                case (byte)OperationCode.InboxMessageCollect:
                    HandleOperationInboxMessageCollect(game, response);
                    break;

                case (byte)OperationCode.InboxMessageCollectAll:
                    HandleOperationInboxMessageCollectAll(game, response);
                    break;

                case (byte)OperationCode.ChangeDeck:
                    HandleOperationChangeDeckResponse(game, response);
                    break;

                case (byte)OperationCode.GetEventDifficultyBlockInfo:
                    HandleGetEventDifficultyBlockInfoResponse(game, response);
                    break;

                case (byte)OperationCode.GetEventPresence:
                    HandleGetEventPresenceResponse(game, response);
                    break;

                case (byte)OperationCode.GetLeaderboardRank:
                    HandleOperationGetLeaderboardRank(game, response);
                    break;
                
                case (byte)OperationCode.LevelUpHero:
                    HandleOperationLevelUpHeroResponse(game, response);
                    break;

                // The plain leaderboard list and the with-user-rank variant are parsed
                // identically.
                case (byte)OperationCode.GetLeaderboardList:
                case (byte)OperationCode.GetLeaderboardListWithUserRank:
                    HandleOperationGetLeaderboardList(game, response);
                    break;
                // The guild leaderboard variants likewise share one parser and one pair of
                // callbacks.
                case (byte)OperationCode.GetGuildLeaderboardList:
                case (byte)OperationCode.GetGuildLeaderboardListWithUserRank:
                    HandleOperationGetGuildLeaderboardList(game, response);
                    break;

                case (byte)OperationCode.ChangePlayerName:
                    HandleOperationChangePlayerNameResponse(game, response);
                    break;

                case (byte)OperationCode.GetUserAchievementData:
                    HandleOperationGetUserAchievementData(game, response);
                    break;

                case (byte)OperationCode.UpdateDeck:
                    HandleOperationUpdateDeck(game, response);
                    break;
                    
                case (byte)OperationCode.SkipAchievement:
                    HandleOperationSkipAchievement(game, response);
                    break;
                
                case (byte)OperationCode.ClaimAchievementReward:
                    HandleOperationClaimAchievementReward(game, response);
                    break;

                case (byte)OperationCode.SellHeroes:
                    HandleOperationSellHeroes(game, response);
                    break;
                
                case (byte)OperationCode.EvolveHero:
                    HandleOperationEvolveHero(game, response);
                    break;

                case (byte)OperationCode.GetGuildChatMessages:
                    HandleOperationGetGuildChatMessages(game, response);
                    break;

                case (byte)OperationCode.GetHeroSlotPacks:
                    HandleOperationGetHeroSlotPacks(game, response);
                    break;

                case (byte)OperationCode.GetRemotePlayerStats:
                    HandleOperationGetRemotePlayerStats(game, response);
                    break;

                case (byte)OperationCode.InvitePlayerToGuild:
                    HandleOperationInvitePlayerToGuild(game, response);
                    break;

                case (byte)OperationCode.ThrowItem:
                    HandleOperationThrowItem(game, response);
                    break;

                case (byte)OperationCode.GetEventInfo:
                    HandleOperationGetEventInfo(game, response);
                    break;

                case (byte)OperationCode.OpenCookedSummoningCrystal:
                    HandleOperationResponseOpenCookedSummoningCrystal(game, response);
                    break;

                // Enter and cancel responses for an exit trigger go to one handler, which treats
                // an out-of-range target as a debug log only.
                case (byte)OperationCode.EnterExitTrigger:
                case (byte)OperationCode.CancelEnterExitTrigger:
                    HandleEnterExitTriggerResponse(game, response);
                    break;
                    
                // These responses are dropped whatever their return code, failures included, so
                // they never reach OnUnexpectedOperationError.
                case (byte)OperationCode.TriggerParty:
                case (byte)OperationCode.KickPlayerFromGuild:
                case (byte)OperationCode.PromotePlayerInGuild:
                case (byte)OperationCode.ChangeRedisAuthenticationToken:
                case (byte)OperationCode.DebugFullheal:
                    break;

                // Unlisted operation codes are reported as unexpected, even when the response
                // succeeded.
                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        public void OnPeerStatusCallback(Game game, StatusCode returnCode)
        {
            switch (returnCode)
            {
                // Disconnect is logged at INFO, timeouts and server disconnects at WARNING, and
                // user-limit, server-logic and exception statuses at ERROR. Each message carries
                // the status name.
                case StatusCode.Disconnect:
                    game.DebugReturn(DebugLevel.INFO, "WorldEntered.OnPeerStatusCallback(): " + returnCode);
                    break;
                case StatusCode.TimeoutDisconnect:
                case StatusCode.DisconnectByServer:
                    game.DebugReturn(DebugLevel.WARNING, "WorldEntered.OnPeerStatusCallback(): " + returnCode);
                    break;
                case StatusCode.DisconnectByServerUserLimit:
                case StatusCode.DisconnectByServerLogic:
                case StatusCode.Exception:
                    game.DebugReturn(DebugLevel.ERROR, "WorldEntered.OnPeerStatusCallback(): " + returnCode);
                    break;
                default:
                    game.DebugReturn(DebugLevel.ERROR, "WorldEntered.OnPeerStatusCallback(): " + returnCode);
                    return;
            }
            // Each status listed above puts the game into the disconnected state; the switch chooses
            // how loudly it is logged. Any other status is a notice, and the session goes on.
            game.SetDisconnected(returnCode);
        }

        /// <summary>
        /// Pumps the Photon peer. PhotonPeer.Service sends queued operations and dispatches
        /// received messages, so without regular calls nothing is sent or received.
        /// </summary>
        public void OnUpdatePeer(Game game)
        {
            game.Peer.Service();
        }

        /// <summary>
        /// Sends an operation with its code narrowed to a byte. Reliability and channel pass
        /// through unchanged to OpCustom, which queues the operation for the peer to send.
        /// </summary>
        public void SendOperation(Game game, OperationCode operationCode, Dictionary<byte, object> parameter, bool sendReliable, byte channelId)
        {
            game.Peer.OpCustom((byte)operationCode, parameter, sendReliable, channelId);
        }

#region Operation Response Handlers

        /// <summary>
        /// Handles confirmation that an interest area was attached to an item. It reads the item's
        /// type byte and int id, logs them when debug logging is on, and tells the game to attach
        /// the camera. The table is a non-generic IDictionary, so each lookup returns object and is
        /// unboxed with a direct cast.
        /// </summary>
        private static void HandleOperationResponseInterestAreaAttached(Game game, System.Collections.IDictionary eventData)
        {
            byte itemType = (byte)eventData[(byte)ParameterCode.ItemType];
            int itemId = (int)eventData[(byte)ParameterCode.ItemId];

            if (game.Listener.IsDebugLogEnabled)
            {
                game.Listener.LogDebug("HandleEventInterestAreaAttached(): itemId = " + itemId + ", itemType = " + (ItemType)itemType);
            }

            game.OnCameraAttached(itemId, itemType);
        }

        /// <summary>
        /// Detach counterpart: no parameters are read, and the game detaches its camera.
        /// </summary>
        private static void HandleOperationResponseInterestAreaDetached(Game game)
        {
            if (game.Listener.IsDebugLogEnabled)
            {
                game.Listener.LogDebug("HandleEventInterestAreaDetached()");
            }

            game.OnCameraDetached();
        }

        /// <summary>
        /// Removes a destroyed item from game.Actors. In this class this is the only place that
        /// removes items. The lookup passes error false, so a destroy event for an item the client
        /// never had, or has already removed, is dropped without a log.
        /// </summary>
        private static void HandleEventItemDestroyed(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item, false))
                game.Actors.RemoveItem(item);
        }

        /// <summary>
        /// Scratch buffer of three floats, one per axis, reused by every ItemMoved event. Each call
        /// overwrites all three entries before passing the array to SetPositions, so its contents
        /// always belong to the most recent move.
        /// </summary>
        private static readonly float[] decompressPositionStore = new float[3];

        /// <summary>
        /// Applies a compressed movement update to a remote item. Position arrives as three shorts,
        /// unpacked within the world's per-axis extents. Heading arrives as one byte, turned into
        /// an angle and then a quaternion, and velocity arrives as shorts. All of these go to
        /// SetPositions with the server timestamp taken from the event.
        /// </summary>
        private static void HandleEventItemMoved(Game game, EventData eventData)
        {
            Item item;
            if (!TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
                return;

            // The local player's own items return early, so their positions are never overwritten
            // by these events.
            if (item.IsMine)
                return;

            short[] positionArray = (short[])eventData[(byte)ParameterCode.Position];
            // Loops exactly three times, so Position must hold at least three shorts. Axis i uses
            // MinExtent[i] and MaxExtent[i] of the world data reached through the item's Game.
            for (int i = 0; i < 3; i++)
            {
                decompressPositionStore[i] = Compression.UnpackShortToFloatInRange(item.Game.WorldData.MinExtent[i], item.Game.WorldData.MaxExtent[i], positionArray[i]);
            }
            // Dividing by 255.0f maps the byte onto 0..1: a byte of 0 gives 0, 255 gives 1, and 51
            // gives 0.2. ExpandAngle then turns that fraction into the heading.
            float heading = Compression.ExpandAngle((byte)eventData[(byte)ParameterCode.YRotation] / 255.0f);
            float[] rotation = (float[])SerializableQuaternion.FromHeading(heading);
            float[] velocity = (float[])Compression.VelocityFromShortArray((short[])eventData[(byte)ParameterCode.Velocity]);
            int serverTime = (int)eventData[(byte)ParameterCode.ServerTimeInMilliSeconds];
            item.SetPositions(decompressPositionStore, rotation, velocity, serverTime);
        }
        
        /// <summary>
        /// Applies a full property set to a tracked item. The previous revision is saved first,
        /// because an actor is created only when that previous value was -1. Remote items are then
        /// made visible to their subscribed interest areas. The local player's items receive the
        /// values but skip actor creation and visibility.
        /// </summary>
        private static void HandleEventItemProperties(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
            {
                var oldPropertyRevision = item.PropertyRevision;
                // The revision is stored before the values are applied. The subscribe handler
                // later compares an incoming revision against this stored one to decide whether to
                // request properties again.
                item.PropertyRevision = (int)eventData[(byte)ParameterCode.Revision];
                Dictionary<object, object> properties = (Dictionary<object, object>)eventData[(byte)ParameterCode.ItemProperties];
                UpdatePropertiesForItem(game, item, properties);
                if (!item.IsMine)
                {
                    if (oldPropertyRevision == -1)
                    {
                        game.Actors.CreateActor(item);
                    }
                    item.MakeVisibleToSubscribedInterestAreas();
                }
            }
        }

        /// <summary>
        /// Applies a partial property update to a known item. Error is false, so updates for
        /// untracked items are skipped silently.
        /// </summary>
        private static void HandleEventItemPropertiesSet(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item, false))
            {
                if (item.PropertyRevision != -1) // PropertyRevision is -1 when destroyed
                {
                    // an item that has been removed from interest will get a
                    // ItemPropertiesSet event with ItemPropertyRevision of -1
                    item.PropertyRevision = (int)eventData[(byte)ParameterCode.Revision];
                }
                Dictionary<object, object> properties = (Dictionary<object, object>)eventData[(byte)ParameterCode.ItemProperties];
                UpdatePropertiesForItem(game, item, properties);
            }
        }

        /// <summary>
        /// Copies each entry of a property table onto the matching observable field of the item.
        /// Values are unboxed to the exact type each property expects, so a number boxed as another
        /// type throws InvalidCastException. Entries are applied in dictionary enumeration order.
        /// An unknown key is logged with the item id and skipped, while the remaining entries still
        /// apply.
        /// </summary>
        private static void UpdatePropertiesForItem(Game game, Item item, Dictionary<object, object> properties)
        {
            foreach (KeyValuePair<object, object> entry in properties)
            {
                // The key is unboxed as a byte, so the sender must box property keys as byte
                // values.
                ItemProperties key = (ItemProperties)((byte)entry.Key);
                switch (key)
                {
                    case ItemProperties.Health:
                        item.Health.Value = (int)entry.Value;
                        break;

                    case ItemProperties.MaxHealth:
                        item.MaxHealth.Value = (int)entry.Value;
                        break;
                    
                    case ItemProperties.Scale:
                        item.Scale.Value = (float[])entry.Value;
                        break;

                    case ItemProperties.Text:
                        item.Text.Value = (string)entry.Value;
                        break;

                    case ItemProperties.FlavorText:
                        item.FlavorText.Value = (string)entry.Value;
                        break;

                    case ItemProperties.ModelId:
                        item.ModelId.Value = (int)entry.Value;
                        break;

                    case ItemProperties.Appearance:
                        // Appearance arrives as a nested table and is wrapped in a new
                        // CharacterAppearance on every update, replacing the previous value rather
                        // than merging into it.
                        item.Appearance.Value = new CharacterAppearance((Dictionary<object, object>)entry.Value);
                        break;
                    
                    case ItemProperties.Interactable:
                        item.Interactable.Value = (bool)entry.Value;
                        break;

                    case ItemProperties.InteractionRange:
                        item.InteractionRange.Value = (float)entry.Value;
                        break;

                    case ItemProperties.FireCount:
                        item.FireCount.Value = (int)entry.Value;
                        break;

                    case ItemProperties.InteractionCount:
                        item.InteractionCount.Value = (int)entry.Value;
                        break;

                    case ItemProperties.BoundsSize:
                        item.BoundsSize.Value = (float[])entry.Value;
                        break;
                    
                    case ItemProperties.IsHidden:
                        bool isHidden = (bool)entry.Value;
                        item.IsHidden.Value = isHidden;
                        break;
                    
                    // Speeds arrives as a float array holding ground speed then water speed. A new
                    // two-element array is stored, so entries past index 1 are dropped, and an
                    // array shorter than two throws IndexOutOfRangeException.
                    case ItemProperties.Speeds:
                        float groundSpeed = ((float[])entry.Value)[0];
                        float waterSpeed = ((float[])entry.Value)[1];
                        item.Speeds.Value = new float[] { groundSpeed, waterSpeed };
                        break;
                    
                    // Unlike the other properties, the equipment revision is passed to the item's
                    // SetEquipmentRevision method instead of being assigned to a Value.
                    case ItemProperties.EquipmentRevision:
                        item.SetEquipmentRevision((int)entry.Value);
                        break;
                    
                    case ItemProperties.AudioSet:
                        item.AudioSet.Value = (int)entry.Value;
                        break;

                    case ItemProperties.UsesSpawnTransition:
                        item.UsesSpawnTransition.Value = (bool)entry.Value;
                        break;

                    case ItemProperties.Aggressive:
                        item.Aggressive.Value = (bool)entry.Value;
                        break;

                    // Enum-valued properties arrive as boxed ints and are unboxed to int before
                    // conversion to their enum type.
                    case ItemProperties.AffinityType:
                        item.AffinityType.Value = (Affinity)(int)entry.Value;
                        break;

                    case ItemProperties.WeaponAnimType:
                        item.WeaponAnimType.Value = (Common.Weapon.AnimType)(int)entry.Value;
                        break;

                    case ItemProperties.ThrowableModelGuid:
                        item.ThrowableModelGuid.Value = (int)entry.Value;
                        break;

                    case ItemProperties.CarriableModelGuid:
                        item.CarriableModelGuid.Value = (int)entry.Value;
                        break;

                    case ItemProperties.CooldownModifier:
                        item.CooldownModifier.Value = (float)entry.Value;
                        break;

                    // Guild status exists only on MyItem. For any other item the entry is read
                    // past without effect.
                    case ItemProperties.GuildStatus:
                        MyItem myItem = item as MyItem;
                        if (myItem != null)
                        {
                            myItem.GuildStatus.Value = (Common.Guild.MemberStatus)((int)entry.Value);
                        }
                        break;

                    case ItemProperties.SoftCurrencyAmount:
                        item.SoftCurrencyAmount.Value = (int)entry.Value;
                        break;

                    // The guild name doubles as flavour text: a non-empty name overwrites
                    // FlavorText, and an empty or null name clears it.
                    case ItemProperties.GuildName:
                        item.GuildName.Value = (string)entry.Value;
                        if (!string.IsNullOrEmpty(item.GuildName.Value)) item.FlavorText.Value = item.GuildName.Value;
                        else
                        {
                            item.FlavorText.Value = string.Empty;
                            //Reset the flag to false otherwise the party member gets displayed with guild name still. 
                            item.FlavorText.HasBeenSet = false;
                        }
                        break;

                    case ItemProperties.GuildId:
                        item.GuildId.Value = (string)entry.Value;
                        break;

                    case ItemProperties.GuildPrivacy:
                        item.GuildPrivacy.Value = (Common.Guild.Privacy)((int)entry.Value);
                        break;

                    // Accepted with no effect, which keeps this key out of the unhandled-property
                    // error log.
                    case ItemProperties.IsInHouseguestMode:
                        break;

                    case ItemProperties.SpellInRangeRadius:
                        item.SpellInRangeRadius.Value = (float)entry.Value;
                        break;

                    case ItemProperties.EnemyTier:
                        item.EnemyTier.Value = (int)entry.Value;
                        break;

                    default:
                        game.Listener.LogError(item.Id + ": " + "Unhandled property with key: " + (byte)key + " and value " + entry.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Starts or refreshes tracking of an item entering one of the client's interest areas.
        /// Position, rotation and velocity arrive as full float arrays, unlike the packed values in
        /// ItemMoved, and are applied with the client's current server time. A known item with a
        /// matching revision is reused and made visible again, while a stale one requests fresh
        /// properties. An unknown item becomes a new ForeignItem added to game.Actors, and both
        /// paths then record the subscribed area.
        /// </summary>
        private static void HandleEventItemSubscribed(Game game, EventData eventData)
        {
            float[] position = (float[])eventData[(byte)ParameterCode.Position];
            float[] rotation  = (float[])eventData[(byte)ParameterCode.Rotation];
            float[] velocity = (float[])eventData[(byte)ParameterCode.Velocity];
            byte interestAreaType = (byte)eventData[(byte)ParameterCode.InterestAreaType];
            
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item, false))
            {
                // The local player's own items are refused with an error log. The method returns
                // before any interest area is recorded.
                if (item.IsMine)
                {
                    LogError(game, "Subscribing to something that's mine?");
                    return;
                }

                int propertyRevision = (int)eventData[(byte)ParameterCode.Revision];
                // For example, stored revision 4 and event revision 4 means the cached properties
                // are current, so no request is made. Event revision 5 calls GetProperties, and
                // this handler does not make the item visible. For remote items, visibility comes
                // when HandleEventItemProperties handles an ItemProperties event for it.
                if (propertyRevision == item.PropertyRevision)
                {
                    item.AddVisibleInterestArea(interestAreaType);
                    item.OnResubscribed();
                }
                else
                {
                    item.GetProperties();
                }
                item.SetPositions(position, rotation, velocity, game.Peer.ServerTimeInMilliSeconds);
            }
            else
            {
                // TryGetItem does not return the type and id, so they are read again here. The new
                // item is positioned before it is added to game.Actors, and added before
                // GetProperties is called.
                byte itemType = (byte)eventData[(byte)ParameterCode.ItemType];
                int itemId = (int)eventData[(byte)ParameterCode.ItemId];
                item = new ForeignItem(itemId, itemType, game);
                item.SetPositions(position, rotation, velocity, game.Peer.ServerTimeInMilliSeconds);
                game.Actors.AddItem(item);
                item.GetProperties();
            }

            // Runs for both known and new items, so the subscription is recorded even when
            // visibility has not been granted yet.
            item.AddSubscribedInterestArea(interestAreaType);
        }

        /// <summary>
        /// Removes one interest area from an item's subscriptions. The visible entry for that area
        /// is dropped only when RemoveSubscribedInterestArea returns true. The item stays in
        /// game.Actors; only the ItemDestroyed handler removes it.
        /// </summary>
        private static void HandleEventItemUnsubscribed(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item, false))
            {
                byte interestAreaType = (byte)eventData[(byte)ParameterCode.InterestAreaType];
                if (item.RemoveSubscribedInterestArea(interestAreaType))
                {
                    item.RemoveVisibleInterestArea(interestAreaType);
                }
            }
        }

        /// <summary>
        /// Loot drops need no tracked item. The start position, the definition id carried in the
        /// ItemId parameter, and the quantity go straight to OnLootDropped.
        /// </summary>
        private static void HandleEventVisualLootItemSpawned(Game game, EventData eventData)
        {
            float[] startPosition = (float[])eventData[(byte)ParameterCode.Position];
            int itemDefinitionId = (int)eventData[(byte)ParameterCode.ItemId];
            int amount = (int)eventData[(byte)ParameterCode.Quantity];
            game.ServerEvents.OnLootDropped(startPosition, itemDefinitionId, amount);
        }

        /// <summary>
        /// Forwards an item's action table to the listener. When debug logging is on, the table is
        /// first rendered as { key : value } pairs. Guarding on IsDebugLogEnabled keeps that string
        /// building off the normal path.
        /// </summary>
        private static void HandleEventItemActionPerformed(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
            {
                var properties = (Dictionary<object, object>)eventData[(byte)ParameterCode.ItemActionNames];

                if (game.Listener.IsDebugLogEnabled)
                {
                    StringBuilder sb = new StringBuilder();

                    foreach (var kvp in properties)
                    {
                        sb.Append("{ ");
                        sb.Append(kvp.Key.ToString());
                        sb.Append(" : ");
                        sb.Append(kvp.Value.ToString());
                        sb.Append(" }");
                    }
                    game.Listener.LogDebug("HandleEventItemActionPerformed: " + item.Id + ": properties " + sb);
                }
                game.Listener.OnItemActionPerformed(item, properties);
            }
        }

        /// <summary>
        /// Health, when the status table carries it, is copied onto the item before the listener is
        /// told, so a listener reading item.Health sees the new value. The other status entries
        /// reach the listener untouched.
        /// </summary>
        private static void HandleEventItemStatusChanged(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
            {
                var properties = (Dictionary<object, object>)eventData[(byte)ParameterCode.Status];
                if (properties.ContainsKey((byte)Common.ItemProperties.Health))
                {
                    item.Health.Value = (int)properties[(byte)Common.ItemProperties.Health];
                }
                game.Listener.OnItemStatusChanged(item, properties);
            }
        }

        /// <summary>
        /// The client's current server time, not a timestamp from the event, is reported as the
        /// moment of the attack.
        /// </summary>
        private static void HandleEventItemAttacked(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
            {
                int animationId = (int)eventData[(byte)ParameterCode.AnimationId];
                int now = game.Peer.ServerTimeInMilliSeconds;
                game.Listener.OnItemAttacked(item, animationId, now);
            }
        }
        
        /// <summary>
        /// The Angle parameter is unboxed as an int and passed as the position argument of
        /// SpellCastEventArgs. The event is raised only when the casting item is tracked.
        /// </summary>
        private static void HandleEventSpellCast(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
            {
                int spellId = (int)eventData[(byte)ParameterCode.SpellId];
                int targetPosition = (int)eventData[(byte)ParameterCode.Angle];
                game.ServerEvents.OnSpellCast(new SpellCastEventArgs(item, spellId, targetPosition));
            }
        }

        /// <summary>
        /// Both caster and target must be tracked. The &amp;&amp; short-circuits, so a missing
        /// caster skips the target lookup, and each missing item logs its own error.
        /// </summary>
        private static void HandleEventPassiveSpellCast(Game game, EventData eventData)
        {
            Item item;
            Item target;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item) &&
                TryGetItem(game, eventData, ParameterCode.TargetItemType, ParameterCode.TargetItemId, out target))
            {
                int spellId = (int)eventData[(byte)ParameterCode.SpellId];
                int targetPosition = (int)eventData[(byte)ParameterCode.Angle];
                game.ServerEvents.OnPassiveSpellCast(new PassiveSpellCastEventArgs(item, target, spellId, targetPosition));
            }
        }

        /// <summary>
        /// Ending a constant party passive needs only the spell id; no item is looked up.
        /// </summary>
        private static void HandlePassivePartyConstantEnd(Game game, EventData eventData)
        {
            int spellId = (int)eventData[(byte)Common.ParameterCode.SpellId];
            game.ServerEvents.OnConstantPartyPassiveEnd(new EndPassiveSpellsCastEventArgs(spellId));
        }

        /// <summary>
        /// Same lookup rule as the passive cast handler: both items must be tracked, and each
        /// missing one logs. Only the ServerEvents callback differs.
        /// </summary>
        private static void HandlePassiveAuraEnter(Game game, EventData eventData)
        {
            Item item;
            Item target;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item) &&
                TryGetItem(game, eventData, ParameterCode.TargetItemType, ParameterCode.TargetItemId, out target))
            {
                int spellId = (int)eventData[(byte)ParameterCode.SpellId];
                int targetPosition = (int)eventData[(byte)ParameterCode.Angle];
                game.ServerEvents.OnPassiveSpellAuraEnter(new PassiveSpellCastEventArgs(item, target, spellId, targetPosition));
            }
        }

        /// <summary>
        /// Aura end mirrors aura enter, passing the same argument type to OnPassiveSpellAuraEnd.
        /// </summary>
        private static void HandlePassiveAuraEnd(Game game, EventData eventData)
        {
            Item item;
            Item target;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item) &&
                TryGetItem(game, eventData, ParameterCode.TargetItemType, ParameterCode.TargetItemId, out target))
            {
                int spellId = (int)eventData[(byte)ParameterCode.SpellId];
                int targetPosition = (int)eventData[(byte)ParameterCode.Angle];
                game.ServerEvents.OnPassiveSpellAuraEnd(new PassiveSpellCastEventArgs(item, target, spellId, targetPosition));
            }
        }

        /// <summary>
        /// The player-death event carries nothing read here, and OnPlayerDied is raised
        /// unconditionally.
        /// </summary>
        private static void HandleEventPlayerDied(Game game, EventData eventData)
        {
            game.ServerEvents.OnPlayerDied();
        }

        /// <summary>
        /// Death and revival of items are reported only for tracked items. Unknown ids are logged
        /// and dropped.
        /// </summary>
        private static void HandleEventItemDied(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
            {
                game.Listener.OnItemDied(item);
            }
        }

        private static void HandleEventItemRevived(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
            {
                game.Listener.OnItemRevived(item);
            }
        }

        /// <summary>
        /// The landing point and spell id are forwarded without looking up any item.
        /// </summary>
        private static void HandleEventThrowableLanded(Game game, EventData eventData)
        {
            float[] position = (float[])eventData[(byte)Common.ParameterCode.Position];
            int spellId = (int)eventData[(byte)Common.ParameterCode.SpellId];
            game.Listener.OnThrowableLanded(position, spellId);
        }

        /// <summary>
        /// Inventory events carry two parallel int arrays, ids and types, where index i of one
        /// matches index i of the other. The set, added and removed handlers read the same two
        /// parameters, copy both arrays to lists, and differ only in the ServerEvents callback they
        /// call.
        /// </summary>
        private static void HandleInventorySet(Game game, EventData eventData)
        {
            var itemsIds = (int[])eventData[(byte)ParameterCode.ItemIds];
            var itemsTypes = (int[])eventData[(byte)ParameterCode.ItemTypes];

            game.ServerEvents.OnInventorySet(itemsIds.ToList(), itemsTypes.ToList());
        }

        private static void HandleInventoryItemAdded(Game game, EventData eventData)
        {
            var itemsIds = (int[])eventData[(byte)ParameterCode.ItemIds];
            var itemsTypes = (int[])eventData[(byte)ParameterCode.ItemTypes];

            game.ServerEvents.OnInventoryItemsAdded(itemsIds.ToList(), itemsTypes.ToList());
        }

        private static void HandleInventoryItemRemoved(Game game, EventData eventData)
        {
            var itemsIds = (int[])eventData[(byte)ParameterCode.ItemIds];
            var itemsTypes = (int[])eventData[(byte)ParameterCode.ItemTypes];

            game.ServerEvents.OnInventoryItemsRemoved(itemsIds.ToList(), itemsTypes.ToList());
        }

        private static void HandleItemsPurchased(Game game, EventData eventData)
        {
            int itemDefinitionId = (int)eventData[(byte)ParameterCode.ItemDefinitionId];
            game.ServerEvents.OnItemsPurchased(itemDefinitionId);
        }

        /// <summary>
        /// Throw events carry their own server timestamp, speed and start position, and the thrown
        /// item must already be tracked.
        /// </summary>
        private static void HandleItemThrown(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
            {
                int serverTimeInMilliseconds = (int)eventData[(byte)ParameterCode.ServerTimeInMilliSeconds];
                float speed = (float)eventData[(byte)ParameterCode.Speed];
                float[] position = (float[])eventData[(byte)ParameterCode.Position];
                game.Listener.OnItemThrown(item, position, speed, serverTimeInMilliseconds);
            }
        }

        /// <summary>
        /// Replaces the local player's attribute table. The TryGetItem result is not checked: a
        /// missing item leaves item null, GetMyItemFromItem maps that to null, and the method logs
        /// and returns, so a missing item logs twice. Remote items also map to null and are
        /// rejected the same way. A new dictionary is assigned each time, so attributes absent from
        /// the event do not keep their old values.
        /// </summary>
        private static void HandleAttributesChanged(Game game, EventData eventData)
        {
            Item item;
            TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item);
            MyItem myItem = GetMyItemFromItem(item);
            if (myItem == null)
            {
                LogError(game, "myItem is null in HandleAttributesChanged");
                return;
            }

            Dictionary<object, object> attributes = (Dictionary<object, object>)eventData[(byte)ParameterCode.HeroAttribute];
            Dictionary<Common.Attribute, int> attributesEnums = new Dictionary<Common.Attribute, int>();
            foreach (var attribute in attributes)
            {
                // the attribute keys arrive as shorts
                attributesEnums.Add((Common.Attribute)(short)attribute.Key, (int)attribute.Value);
            }

            myItem.Attributes.Value = attributesEnums;
        }

        /// <summary>
        /// Uses the same lookup and rejection path as HandleAttributesChanged. The hero definition
        /// id is set before the experience, and both are taken from the event.
        /// </summary>
        private static void HandleHeroIdChanged(Game game, EventData eventData)
        {
            Item item;
            TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item);
            MyItem myItem = GetMyItemFromItem(item);
            if (myItem == null)
            {
                LogError(game, "myItem is null in HandleHeroIdChanged");
                return;
            }

            int heroDefinitionId = (int)eventData[(byte)ParameterCode.HeroDefinitionId];
            myItem.HeroDefinitionId.Value = heroDefinitionId;

            int experience = (int)eventData[(byte)ParameterCode.Experience];
            myItem.Experience.Value = experience;
        }

        /// <summary>
        /// Party member events pass their nested Parameters table to ServerEvents as is; the added
        /// and removed handlers below do the same.
        /// </summary>
        private static void HandleEventPartyMemberChanged(Game game, EventData eventData)
        {
            Dictionary<Object, Object> eventParams = (Dictionary<Object, Object>)eventData[(byte)ParameterCode.Parameters];
            game.ServerEvents.OnPartyMemberChanged(eventParams);
        }

        private static void HandleEventPartyMemberAdded(Game game, EventData eventData)
        {
            Dictionary<Object, Object> eventParams = (Dictionary<Object, Object>)eventData[(byte)ParameterCode.Parameters];
            game.ServerEvents.OnPartyMemberAdded(eventParams);
        }

        private static void HandleEventPartyMemberRemoved(Game game, EventData eventData)
        {
            Dictionary<Object, Object> eventParams = (Dictionary<Object, Object>)eventData[(byte)ParameterCode.Parameters];
            game.ServerEvents.OnPartyMemberRemoved(eventParams);
        }
        
        /// <summary>
        /// Builds WorldGoalsCompleteData from the whole parameter table rather than from single
        /// fields read here.
        /// </summary>
        private static void HandleEventWorldGoalsComplete(Game game, EventData eventData)
        {
            WorldGoalsCompleteData worldGoalsCompleteData = new WorldGoalsCompleteData(eventData.Parameters);
            game.ServerEvents.OnWorldGoalsCompleted(worldGoalsCompleteData);
        }

        private static void HandleEventEventPointsUpdated(Game game, EventData eventData)
        {
            int totalPointsEarned = (int)eventData[(byte)ParameterCode.PointsEarned];
            game.ServerEvents.OnEventPointsUpdated(totalPointsEarned);
        }

        /// <summary>
        /// The next event time arrives as a tick offset and becomes an absolute UTC time on
        /// receipt. For example, an offset of 600,000,000 ticks at 100 nanoseconds each is 60
        /// seconds, so the result is the client's UtcNow plus one minute. Any delay in handling the
        /// event shifts the result later by that delay.
        /// </summary>
        private static void HandleEventEventBeginning(Game game, EventData eventData)
        {
            int dungeonId = (int)eventData[(byte)Common.ParameterCode.DungeonId];
            DateTime nextExpectedEventDateTime = DateTime.UtcNow.AddTicks((long)eventData[(byte)Common.ParameterCode.DateTimeTicksOffset]);
            game.ServerEvents.OnEventBeginning(dungeonId, nextExpectedEventDateTime);
        }

        private static void HandleEventExitTriggerEntered(Game game)
        {
            game.ServerEvents.OnExitTriggerEntered();
        }

        private static void HandleEventExitTriggerExited(Game game)
        {
            game.ServerEvents.OnExitTriggerExited();
        }

        /// <summary>
        /// Forwards the goal id with the Added value, both unboxed as int.
        /// </summary>
        private static void HandleEventWorldGoalUpdated(Game game, EventData eventData)
        {
            int worldGoalId = (int)eventData[(byte)ParameterCode.WorldGoalId];
            int added = (int)eventData[(byte)ParameterCode.Added];
            game.ServerEvents.OnWorldGoalUpdated(worldGoalId, added);
        }

        /// <summary>
        /// Source and target must both be tracked, but only a missing source logs, because the
        /// target lookup passes error false. Amount and Speed are read only after both items are
        /// found.
        /// </summary>
        private static void HandleEventProjectile(Game game, EventData eventData)
        {
            Item item;
            Item target;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item) &&
                TryGetItem(game, eventData, ParameterCode.TargetItemType, ParameterCode.TargetItemId, out target, false))
            {
                int powerAmount = (int) eventData[(byte) ParameterCode.Amount];
                float speed = (float) eventData[(byte) ParameterCode.Speed];
                game.Listener.OnProjectile(item, target, powerAmount, speed);
            }
        }

        /// <summary>
        /// Handles the event chat message.
        /// </summary>
        /// <param name="game">Game.</param>
        /// <param name="eventData">Event data.</param>
        private static void HandleEventChatMessage(Game game, EventData eventData)
        {
            // The sender's name comes from the TargetPlayerName parameter. The message type
            // arrives as a byte and is converted to RedisMessageType.
            string sender = (string)eventData[(byte)Common.ParameterCode.TargetPlayerName];
            string message = (string)eventData[(byte)Common.ParameterCode.Message];
            Common.RedisMessageType type = (Common.RedisMessageType)((byte)eventData[(byte)Common.ParameterCode.RedisMessageType]);
            Dictionary<byte, object> createdTimeTestData = (Dictionary<byte, object>)eventData[(byte)Common.ParameterCode.CreatedTimeTestData];
            string chatId = (string)eventData[(byte)Common.ParameterCode.ChatId];
            string chatLocalType = (string)eventData[(byte)Common.ParameterCode.ChatLocalType];

            // Guild-type messages raise OnGuildAdminChatMessage before the generic OnChatMessage,
            // so that notice always precedes the chat event for them.
            if (Common.RedisMessageHelper.IsGuildMessage(type))
            {
                game.ServerEvents.OnGuildAdminChatMessage();
            }

            game.ServerEvents.OnChatMessage(new ChatMessageEventArgs(sender, chatId, chatLocalType, message, type, createdTimeTestData));
        }

        /// <summary>
        /// Handles the event emote.
        /// </summary>
        /// <param name="game">Game.</param>
        /// <param name="eventData">Event data.</param>
        private static void HandleEventEmote(Game game, EventData eventData)
        {
            // Emotes for untracked items are logged and dropped.
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
            {
                int emote = (int)eventData[(byte)ParameterCode.EmoteId];
                game.Listener.OnEmote(item, emote);
            }
        }

        /// <summary>
        /// Handles the event interaction list.
        /// </summary>
        /// <param name="game">Game.</param>
        /// <param name="eventData">Event data.</param>
        private static void HandleEventInteractionList(Game game, EventData eventData)
        {
            // The three arrays are parallel, with entry i of each describing one interaction. They
            // are copied into the context's lists in the same order, so they must have equal
            // length for entries to stay matched.
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
            {
                short[] interactionTypes = (short[])eventData[(byte)ParameterCode.InteractionTypes];
                int[] interactionIds = (int[])eventData[(byte)ParameterCode.InteractionIds];
                string[] interactionNames = (string[])eventData[(byte)ParameterCode.InteractionNames];
                var interactionListContext = new InteractionListContext();
                interactionListContext.InteractionTypes.AddRange(interactionTypes.ToList());
                interactionListContext.InteractionIds.AddRange(interactionIds.ToList());
                interactionListContext.InteractionNames.AddRange(interactionNames.ToList());
                game.Listener.OnInteractionList(item, interactionListContext);
            }
        }

        /// <summary>
        /// A point of interest is keyed by its int id. Added supplies position and type, updated
        /// supplies only a new position, and removed supplies only the id.
        /// </summary>
        private static void HandleEventPOIAdded(Game game, EventData eventData)
        {
            int id = (int)eventData[(byte)ParameterCode.PointOfInterestId];
            float[] position = (float[])eventData[(byte)ParameterCode.PointOfInterestPosition];
            Common.POIType type = (Common.POIType)(int)eventData[(byte)ParameterCode.POIType];
            game.ServerEvents.OnPOIAdded(id, position, type);
        }

        private static void HandleEventPOIUpdated(Game game, EventData eventData)
        {
            int id = (int)eventData[(byte)ParameterCode.PointOfInterestId];
            float[] newPosition = (float[])eventData[(byte)ParameterCode.PointOfInterestPosition];
            game.ServerEvents.OnPOIUpdated(id, newPosition);
        }

        private static void HandleEventPOIRemoved(Game game, EventData eventData)
        {
            int id = (int)eventData[(byte)ParameterCode.PointOfInterestId];
            game.ServerEvents.OnPOIRemoved(id);
        }

        /// <summary>
        /// Unlike most item events, this one reads its fields before the lookup and calls
        /// game.Actors.TryGetItem directly, so an untracked item is ignored without a log. Angle is
        /// read through LocalUtil.GetTypedValueOrDefault, while the other fields are direct casts.
        /// </summary>
        private static void HandleEventSpawnEffect(Game game, EventData eventData)
        {
            int itemId = (int)eventData[(byte)ParameterCode.ItemId];
            byte itemType = (byte)eventData[(byte)ParameterCode.ItemType];
            int effectId = (int)eventData[(byte)ParameterCode.Effect];
            int duration = (int)eventData[(byte)ParameterCode.Duration];
            int targetPosition = LocalUtil.GetTypedValueOrDefault<int>(eventData.Parameters, ParameterCode.Angle);

            Item item;
            if (game.Actors.TryGetItem(itemType, itemId, out item))
            {
                game.Listener.OnSpawnEffect(item, effectId, duration, targetPosition);
            }
        }

        /// <summary>
        /// The fired item is identified by the TargetItemType and TargetItemId parameters, not by
        /// ItemType and ItemId.
        /// </summary>
        private static void HandleEventFireableFired(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.TargetItemType, ParameterCode.TargetItemId, out item))
            {
                game.Listener.OnFireableFired(item);
            }
        }
        /// <summary>
        /// Handles activation event (interation of a type event).
        /// </summary>
        /// <param name="game">Game.</param>
        /// <param name="eventData">Event data.</param>
        private static void HandleEventItemInteracted(Game game, EventData eventData)
        {
            // Looks the item up directly, so an interaction on an untracked item is dropped
            // without logging.
            int itemId = (int)eventData[(byte)ParameterCode.ItemId];
            byte itemType = (byte)eventData[(byte)ParameterCode.ItemType];

            Item item;
            if (game.Actors.TryGetItem(itemType, itemId, out item))
            {
                game.Listener.OnItemInteracted(item);
            }
        }

        /// <summary>
        /// Requirement and progress arrive as single bytes, so each stays within 0 to 255. Both go
        /// to the listener together with the trigger item.
        /// </summary>
        private static void HandleEventPartyTriggerUpdated(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
            {
                byte required = (byte)eventData[(byte)ParameterCode.TriggerRequirement];
                byte player = (byte)eventData[(byte)ParameterCode.TriggerProgress];
                game.Listener.OnPartyTriggerUpdated(item, required, player);
            }
        }

        /// <summary>
        /// Handles a user message event.
        /// </summary>
        /// <param name="game">Game.</param>
        /// <param name="eventData">Event data.</param>
        private static void HandleEventUserMessage(Game game, EventData eventData)
        {
            string message = (string)eventData[(byte)ParameterCode.Message];

            game.Listener.OnUserMessage(message);
        }

        /// <summary>
        /// The single RemoveChanges flag is wrapped in a one-element bool array, the shape
        /// OnTempObstaclesChanged takes. The change tables, read from the PointsOfInterestData
        /// parameter, pass through unparsed.
        /// </summary>
        private static void HandleEventTempObstaclesChanged(Game game, EventData eventData)
        {
            Dictionary<object, object>[] changes = (Dictionary<object, object>[])eventData[(byte)ParameterCode.PointsOfInterestData];
            bool removeChanges = (bool)eventData[(byte)ParameterCode.RemoveChanges];

            bool[] removeChangesArray = new bool[1] { removeChanges };

            game.Listener.OnTempObstaclesChanged(changes, removeChangesArray);
        }

        /// <summary>
        /// Auto-target identifies its item by the target parameters and passes error false, so an
        /// untracked target is ignored without a log.
        /// </summary>
        private static void HandleEventAutoTarget(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.TargetItemType, ParameterCode.TargetItemId, out item, false))
            {
                game.Listener.OnAutoTarget(item);
            }
        }

        /// <summary>
        /// The trap must be tracked, and its Effect id is read only after the lookup succeeds.
        /// </summary>
        private static void HandleEventTrapTriggered(Game game, EventData eventData)
        {
            Item trap;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out trap))
            {
                int effectId = (int) eventData[(byte) ParameterCode.Effect];
                game.Listener.OnTrapTriggered(trap, effectId);
            }
        }

        /// <summary>
        /// Handles the event carriable item dropped.
        /// </summary>
        /// <param name="game">Game.</param>
        /// <param name="eventData">Event data.</param>
        private static void HandleEventCarriableItemDropped(Game game, EventData eventData)
        {
            Item item;
            if (TryGetItem(game, eventData, ParameterCode.ItemType, ParameterCode.ItemId, out item))
            {
                game.Listener.OnCarriableItemDropped(item);
            }
        }

        /// <summary>
        /// Only signals that a message arrived; the event's parameters are not read.
        /// </summary>
        private static void HandleEventInboxMessageReceived(Game game, EventData eventData)
        {
            game.Listener.OnInboxMessageReceived();
        }

        /// <summary>
        /// Builds a SerializableUser from the nested User table, passing Unity's Debug.LogError as
        /// the constructor's error callback, and hands it to OnGetUser.
        /// </summary>
        private static void HandleEventUserUpdated(Game game, EventData eventData)
        {
            SerializableUser user = new SerializableUser((Dictionary<object, object>)eventData[(byte)ParameterCode.User], Debug.LogError);
            game.ServerEvents.OnGetUser(user);
        }
        
        /// <summary>
        /// Applies the refreshed user through OnGetUser before any pull is converted. Each raw pull
        /// table becomes a CondensedGachaPullResult, and the whole map is raised at once through
        /// OnGachaPulls.
        /// </summary>
        private static void HandleGachaPullResults(Game game, EventData eventData)
        {
            SerializableUser user = new SerializableUser((Dictionary<object, object>)eventData[(byte)ParameterCode.User], Debug.LogError);
            game.ServerEvents.OnGetUser(user);

            var rawGachaPulls = (Dictionary<object, object>)eventData[(byte)ParameterCode.GachaPulls];
            
            var gachaPulls = new Dictionary<int, CondensedGachaPullResult>();
            
            foreach (var kvp in rawGachaPulls)
            {
                // Keys are the summoned heroes' definition ids. A repeated key makes Add throw and
                // skips OnGachaPulls, but the user update above has already been applied.
                gachaPulls.Add((int)kvp.Key, new CondensedGachaPullResult((Dictionary<object, object>)kvp.Value));
            }
            
            game.ServerEvents.OnGachaPulls(gachaPulls);
        }
        
        /// <summary>
        /// Both the achievement id and the dungeon difficulty are required ints.
        /// </summary>
        private static void HandleAchievementComplete(Game game, EventData eventData)
        {
            int achievementId = (int)eventData[(byte)ParameterCode.AchievementId];
            int dungeonDifficulty = (int)eventData[(byte)ParameterCode.DungeonDifficulty];
            
            game.ServerEvents.OnAchievementComplete(achievementId, dungeonDifficulty);
        }

        /// <summary>
        /// Difficulty arrives as a boxed int and is converted to EventDifficulty. The completed and
        /// unlocked handlers read the same parameter and differ only in the callback.
        /// </summary>
        private static void HandleDifficultyBlockCompleted(Game game, EventData eventData)
        {
            EventDifficulty currentProgression = (EventDifficulty)(int)eventData[(byte)ParameterCode.Difficulty];
            game.ServerEvents.OnDifficultyBlockCompleted(currentProgression);
        }

        private static void HandleDifficultyBlockUnlocked(Game game, EventData eventData)
        {
            EventDifficulty unlockedDifficulty = (EventDifficulty)(int)eventData[(byte)ParameterCode.Difficulty];
            game.ServerEvents.OnDifficultyBlockUnlocked(unlockedDifficulty);
        }

        /// <summary>
        /// Returns the item as MyItem only when it is non-null and mine. Null, remote items, and
        /// mine items of another type all give null, so callers need one null check.
        /// </summary>
        private static MyItem GetMyItemFromItem(Item item)
        {
            if (item == null) return null;
            if (item.IsMine)
            {
                return item as MyItem;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Both parameters are read before the return code is examined, so every response to this
        /// operation must carry them. On success, the client timestamp string is parsed with
        /// DateTime.Parse, which uses the current culture's formats, and is passed on with the
        /// completion value.
        /// </summary>
        private static void HandleOperationResponseDebugSpeedupCrystalSummon(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            var whenComplete = (int)response.Parameters[(byte)ParameterCode.LastServerUpdateTimestamp];
            var clientTimestamp = (string)response.Parameters[(byte)ParameterCode.ClientTimestamp];
            switch (returnCode)
            {
                case ReturnCode.Success:
                    game.ServerEvents.OnDebugSpeedupCrystalSummons(whenComplete, DateTime.Parse(clientTimestamp));
                    break;
                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }
        
        /// <summary>
        /// Success and the six listed codes are expected outcomes that only notify listeners. Any
        /// other code raises the same failure event and is also passed to
        /// OnUnexpectedOperationError, so the failure path runs for every non-success code.
        /// </summary>
        private static void HandleOperationResponseInitiatePremiumPackPurchase(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    game.ServerEvents.OnPremiumPackPurchaseSuccess();
                    break;
                
                case ReturnCode.DbOperationFailed:
                case ReturnCode.MissingServerData:
                case ReturnCode.ErrorUserMessage:
                case ReturnCode.ErrorNotEnoughPremiumCurrency:
                case ReturnCode.InventoryInsufficientSpace:
                case ReturnCode.AlreadyExists:
                    game.ServerEvents.OnPremiumPackPurchaseFailure(returnCode);
                    break;
                
                default:
                    game.ServerEvents.OnPremiumPackPurchaseFailure(returnCode);
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// The balance arrives as a long, and only success forwards it.
        /// </summary>
        private static void HandleOperationResponseGetPremiumCurrencyBalance(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var balance = (long)response.Parameters[(byte)ParameterCode.PremiumCurrencyBalance];
                    game.ServerEvents.OnGetPremiumCurrencyBalance(balance);
                    break;
                
                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// The redeemed list is read with as, so a missing parameter or one of another type gives
        /// null. That null is forwarded instead of an empty list. Failures notify and are also
        /// reported as unexpected.
        /// </summary>
        private static void HandleOperationResponseGetIAPList(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var iapList = response.Parameters[(byte) ParameterCode.RedeemedIAP] as int[];
                    game.ServerEvents.OnGetIAPList(iapList == null ? null : iapList.ToList());
                    break;
                
                default:
                    game.ServerEvents.OnGetIAPListFailure(returnCode);
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// The transaction id is read with as and may be null, while IAPRedeem is unboxed directly,
        /// so every response must carry it as a long. On success, a non-zero redeemed amount is
        /// also reported through OnGetPremiumCurrencyBalance; zero skips that call. Failures pass
        /// the return code's enum name as the reason, and unlisted codes are reported as unexpected
        /// first.
        /// </summary>
        private static void HandleOperationResponseVerifyIAPPurchase(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            string transactionId = response.Parameters[(byte) ParameterCode.TransactionId] as string;
            long premiumCurrencyRedeemed = (long)response.Parameters[(byte) ParameterCode.IAPRedeem];
            switch (returnCode)
            {
                case ReturnCode.Success:
                    game.ServerEvents.OnVerifyIAPPurchaseSuccess(transactionId);
                    if (premiumCurrencyRedeemed != 0)
                    {
                        game.ServerEvents.OnGetPremiumCurrencyBalance(premiumCurrencyRedeemed);
                    }
                    break;
                
                case ReturnCode.RedisOperationFailed:
                case ReturnCode.PremiumCurrencyInsufficientSpace:
                case ReturnCode.Failed:
                case ReturnCode.CouldNotInstallMongoDb:
                    game.ServerEvents.OnVerifyIAPPurchaseFailure(transactionId, returnCode.ToString());
                    break;
                
                default:
                    game.OnUnexpectedOperationError(response);
                    game.ServerEvents.OnVerifyIAPPurchaseFailure(transactionId, returnCode.ToString());
                    break;
            }
        }

        /// <summary>
        /// Success needs no action. The listed spell errors go to the user with the server's
        /// DebugMessage, and anything else is unexpected.
        /// </summary>
        private static void HandleOperationResponseInvokeSpell(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    break;

                case ReturnCode.ErrorCannotActivate:
                case ReturnCode.ErrorCannotBeActivated:
                case ReturnCode.ErrorUserCannotAffordCost:
                case ReturnCode.ErrorUserIsDead:
                case ReturnCode.ErrorInvalidTargetPosition:
                    game.ServerEvents.OnUserError(response.DebugMessage, returnCode);
                    break;
                
                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Shared loader for responses that move the client into another world. Any User table in
        /// the response is applied first, whatever the return code. Success then loads the world
        /// from the response parameters. The two listed errors only log to the Unity console, and
        /// other codes are unexpected.
        /// </summary>
        private static void HandleOperationResponseForClientToLoadWorld(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            if (response.Parameters.ContainsKey((byte)ParameterCode.User))
            {
                SerializableUser user = new SerializableUser((Dictionary<object, object>)response.Parameters[(byte)ParameterCode.User], Debug.LogError);
                game.ServerEvents.OnGetUser(user);
            }

            switch (returnCode)
            {
                case ReturnCode.Success:
                    SharedGameLogicStrategy.DoLoadWorldWithParameters(game, response.Parameters);
                    break;

                case ReturnCode.ErrorTooManyHeroes:
                    Debug.LogError("Tried to join a dungeon with too many heros in your hero inventory");
                    break;

                case ReturnCode.ErrorNotHighEnoughLevelToEnterDungeon:
                    Debug.LogError("Not high enough level");
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        private void HandleEventForClientToLoadWorld(Game game, IDictionary<byte, object> eventData)
        {
           SharedGameLogicStrategy.DoLoadWorldWithParameters(game, eventData);
        }

        /// <summary>
        /// Exiting a dungeon uses the shared world-load path unchanged.
        /// </summary>
        private void HandleOperationResponseExitDungeon(Game game, OperationResponse response)
        {
            HandleOperationResponseForClientToLoadWorld(game, response);
        }

        /// <summary>
        /// A successful re-entry is reported to the listener as a revival.
        /// </summary>
        private static void HandleOperationResponseReEnterDungeon(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    game.Listener.OnPlayerRevived();
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }
        
        /// <summary>
        /// A successful debug dungeon lookup loads the world directly from the response parameters,
        /// with no user refresh.
        /// </summary>
        private static void HandleOperationResponseDebugFindDungeon(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    SharedGameLogicStrategy.DoLoadWorldWithParameters(game, response.Parameters);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// On success the item is looked up from the response, and an untracked item ends the call
        /// silently. The interaction type arrives as a boxed short, and the properties table passes
        /// through unparsed.
        /// </summary>
        private static void HandleOperationResponseRequestInteraction(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            if (returnCode == ReturnCode.Success)
            {
                int itemId = (int)response.Parameters[(byte)ParameterCode.ItemId];
                byte itemType = (byte)response.Parameters[(byte)ParameterCode.ItemType];
                Item item;
                if (game.Actors.TryGetItem(itemType, itemId, out item))
                {
                    InteractionType interactionType = (InteractionType)((short)response.Parameters[(byte)ParameterCode.InteractionTypes]);
                    var properties = (Dictionary<object, object>)response.Parameters[(byte)ParameterCode.ItemProperties];
                    game.Listener.OnRequestInteraction(item, interactionType, properties);
                }
            }
            else
            {
                game.OnUnexpectedOperationError(response);
            }
        }

        /// <summary>
        /// Success needs no client action here.
        /// </summary>
        private static void HandleOperationResponseInteract(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Equipment for a tracked item is forwarded as its raw properties table. Untracked items
        /// are ignored without logging.
        /// </summary>
        private static void HandleOperationGetEquipment(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    int itemId = (int)response.Parameters[(byte)ParameterCode.ItemId];
                    byte itemType = (byte)response.Parameters[(byte)ParameterCode.ItemType];

                    Item item;
                    if (game.Actors.TryGetItem(itemType, itemId, out item))
                    {
                        var properties = (Dictionary<object, object>)response.Parameters[(byte)ParameterCode.ItemProperties];
                        game.Listener.OnEquipmentChanged(item, properties);
                    }
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// The ability map arrives keyed by int, and each key becomes an AbilitySlot in a new
        /// dictionary assigned to the avatar. For example, {0: 12, 1: 40} becomes a map with
        /// (AbilitySlot)0 to 12 and (AbilitySlot)1 to 40. A null map leaves the avatar's abilities
        /// as they were.
        /// </summary>
        private static void HandleOperationResponseGetActiveAbilities(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    Dictionary<int, int> activeAbilities = (Dictionary<int, int>)response.Parameters[(byte)ParameterCode.ActiveAbilities];
                    if (activeAbilities != null)
                    {
                        game.Avatar.ActiveAbilities.Value = activeAbilities.ToDictionary(x => (AbilitySlot)x.Key, x => x.Value);
                    }
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// The party arrives as an array of member tables, copied to a list in server order.
        /// </summary>
        private static void HandleOperationResponseGetParty(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var responseParams = response.Parameters[(byte)ParameterCode.Parameters];
                    var partyMembers = ((Dictionary<object, object>[])responseParams).ToList();
                    game.ServerEvents.OnGetParty(partyMembers);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Each raw goal table goes through WorldGoalInfo.Deserialize, and the list keeps the
        /// server's order.
        /// </summary>
        private static void HandleOperationResponseGetWorldGoals(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var worldGoalsData = (Dictionary<object, object>[])response.Parameters[(byte)ParameterCode.WorldGoalsData];
                    var worldGoals = new List<WorldGoalInfo>();
                    worldGoalsData.ToList().ForEach(x => worldGoals.Add(WorldGoalInfo.Deserialize(x)));
                    game.ServerEvents.OnGetWorldGoals(worldGoals);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }
        
        /// <summary>
        /// Zero ids and an empty name are logged at debug level but still forwarded. A null name is
        /// replaced with string.Empty first, so CurrentEventDataArgs never receives null for it.
        /// </summary>
        private static void HandleOperationResponseGetCurrentEventData(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    int currentEventDungeonId = (int)response.Parameters[(byte)ParameterCode.EventDungeonId];
                    string currentEventName = (string)response.Parameters[(byte)ParameterCode.EventName];
                    int currentEventMapAssetId = (int)response.Parameters[(byte)ParameterCode.GetCurrentEventMapAssetId];

                    if(currentEventDungeonId == 0)
                    {
                        game.Listener.LogDebug("eventId returned from GetCurrentEventData operation is null");
                    }

                    if(string.IsNullOrEmpty(currentEventName))
                    {
                        currentEventName = string.Empty;
                        game.Listener.LogDebug("eventName returned from GetCurrentEventData operation is null or empty");
                    }

                    if(currentEventMapAssetId == 0)
                    {
                        game.Listener.LogDebug("mapAssetId returned from GetCurrentEventData operation is null");
                    }

                    game.ServerEvents.OnGetCurrentEventData(new CurrentEventDataArgs(currentEventDungeonId, currentEventName, currentEventMapAssetId));
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Difficulties and wave counts arrive as parallel int arrays. The next event time is
        /// computed as in HandleEventEventBeginning, as UtcNow plus a tick offset.
        /// </summary>
        private static void HandleOperationResponseGetCurrentEventTowerData(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    int[] currentEventDungeonDifficulties = (int[])response.Parameters[(byte)ParameterCode.GetCurrentEventTowerDifficulty];
                    int[] currentEventNumWaves = (int[])response.Parameters[(byte)ParameterCode.GetCurrentEventTowerNumWaves];
                    DateTime nextExpectedEventDateTime = DateTime.UtcNow.AddTicks((long)response.Parameters[(byte)ParameterCode.DateTimeTicksOffset]);
                    game.ServerEvents.OnGetCurrentEventTowerData(currentEventDungeonDifficulties, currentEventNumWaves, nextExpectedEventDateTime);
                    break;
                
                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }
        
        /// <summary>
        /// Rebuilds reward bundles from six parallel int arrays, where index i describes one reward
        /// row. The loop runs over the point-threshold array, so every other array must be at least
        /// that long. A row opens a new bundle when its threshold differs from the last one seen;
        /// otherwise its reward joins the current bundle. If the first row opens none, the method
        /// logs and returns without raising OnGetCurrentEventRewardData.
        /// </summary>
        private static void HandleOperationResponseGetCurrentEventRewardData(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode) response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    
                    var rewardTypePointThresholds =
                        ((int[]) response.Parameters[(byte) ParameterCode.GetCurrentEventRewardPointThreshold])
                        .ToList();
                    var rewardTypeLeaderboardBests =
                        ((int[]) response.Parameters[(byte) ParameterCode.GetCurrentEventRewardLeaderboardBests])
                        .ToList();
                    var rewardTypeLeaderboardWorsts =
                        ((int[]) response.Parameters[(byte) ParameterCode.GetCurrentEventRewardLeaderboardWorsts])
                        .ToList();
                    var rewardTypeItemIds =
                        ((int[]) response.Parameters[(byte) ParameterCode.GetCurrentEventRewardItemIds])
                        .ToList();
                    var rewardTypeItemAmounts =
                        ((int[]) response.Parameters[(byte) ParameterCode.GetCurrentEventRewardItemAmounts])
                        .ToList();
                    var rewardTypeTypes =
                        ((int[]) response.Parameters[(byte) ParameterCode.GetCurrentEventRewardTypes])
                        .ToList();

                    EventRewardBundle currentBundle = null;
                    int currentPointThreshold = 0;
                    int currentLeaderboardThreshold = 0;
                    var currentRewardBundles = new List<EventRewardBundle>();
                    
                    for (var i = 0; i < rewardTypePointThresholds.Count(); i++)
                    {
                        // Point Threshold Reward Types
                        if (rewardTypePointThresholds[i] != 0 && currentPointThreshold != rewardTypePointThresholds[i])
                        {
                            // A point threshold of 0 means the row is not a tier row. A non-zero
                            // threshold equal to the previous one keeps adding to the same bundle.
                            // For example, thresholds 100, 100, 200 give a 100 bundle holding two
                            // rows and a 200 bundle holding one.
                            currentPointThreshold = rewardTypePointThresholds[i];
                                
                            var pointReward = new EventTierRewardBundle();
                            pointReward.EventPointThreshold = currentPointThreshold;
                            currentRewardBundles.Add(pointReward);
                            currentBundle = pointReward;
                        }
                        
                        // Leaderboard Rank Reward Types
                        else if (rewardTypeLeaderboardBests[i] != 0 && currentLeaderboardThreshold != rewardTypeLeaderboardBests[i])
                        {
                            // Checked only when the row did not open a point bundle, so a row with
                            // both values non-zero counts as a point-tier row. For example,
                            // thresholds 100, 0, 0 with bests 0, 1, 1 and worsts 0, 10, 10 give
                            // one point bundle and one bundle for ranks 1 to 10 holding two rows.
                            currentLeaderboardThreshold = rewardTypeLeaderboardBests[i];
                            
                            var leaderboardReward = new EventLeaderboardRewardBundle();
                            leaderboardReward.LeaderboardRankBest = rewardTypeLeaderboardBests[i];
                            leaderboardReward.LeaderboardRankWorst = rewardTypeLeaderboardWorsts[i];
                            currentRewardBundles.Add(leaderboardReward);
                            currentBundle = leaderboardReward;
                        }

                        // Reached only on the first row when neither branch opened a bundle,
                        // because once set, currentBundle never returns to null.
                        if (currentBundle == null)
                        {
                            game.Listener.LogDebug("Obsolete event reward data found in event definitions!  No current event reward data retrieved.");
                            return;
                        }
                        
                        // Reward Types within bundle
                        var rewardType = (RewardType) rewardTypeTypes[i];
                        
                        // Item rows add an id and a quantity. Hero rows add only the id, ignoring
                        // their amount entry. Any other type is logged, and the row adds nothing.
                        switch (rewardType)
                        {
                            // Item Reward Type
                            case RewardType.Item:
                                var itemReward = new EventRewardItem();
                                itemReward.ItemId = rewardTypeItemIds[i];
                                itemReward.Quantity = rewardTypeItemAmounts[i];
                                currentBundle.RewardItems.Add(itemReward);
                                break;
                                
                            // Hero Reward Type
                            case RewardType.Hero:
                                currentBundle.RewardHeroes.Add(rewardTypeItemIds[i]);
                                break;

                            // Error
                            default:
                                game.Listener.LogDebug("Invalid RewardType returned in GetCurrentEventRewardData.");
                                break;
                        }
                    }
                    
                    game.ServerEvents.OnGetCurrentEventRewardData(currentRewardBundles);
                    break;
                
                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        private static void HandleOperationResponseGetNextDungeon(Game game, OperationResponse response)
        {
            var returnCode = (ReturnCode) response.ReturnCode;
            int dungeonId;
            if (returnCode == ReturnCode.ErrorNoNextDungeon)
            {
                dungeonId = 0;
            }
            else
            {
                dungeonId = (int) response.Parameters[(byte) ParameterCode.DungeonId];
            }
            
            game.ServerEvents.OnGetNextDungeon(dungeonId);
        }

        private static void HandleOperationResponseJoinWorld(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    SharedGameLogicStrategy.DoLoadWorldWithParameters(game, response.Parameters);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Success falls out of the switch to parse the guild. Every failure returns after
        /// OnGuildReceivedFailed, and unlisted codes are also reported as unexpected. On success,
        /// the guild table, each member table and the invited flag are all required.
        /// </summary>
        private void HandleOperationResponseGetGuild(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    break;

                case ReturnCode.ErrorNotInGuild:
                case ReturnCode.ErrorRequestNoAccess:
                case ReturnCode.DbOperationFailed:
                    game.ServerEvents.OnGuildReceivedFailed();
                    return;

                default:
                    game.ServerEvents.OnGuildReceivedFailed();
                    game.OnUnexpectedOperationError(response);
                    return;
            }

            var serializedGuild = (Dictionary<object, object>)response.Parameters[(byte)ParameterCode.GuildData];
            var guild = new SerializableGuild(serializedGuild);

            var serializedMembers = (Dictionary<object, object>[])response.Parameters[(byte)ParameterCode.GuildMemberData];
            var members = new List<SerializableGuildMember>();
            foreach (Dictionary<object, object> data in serializedMembers)
            {
                members.Add(new SerializableGuildMember(data));
            }

            bool invited = (bool)response.Parameters[(byte)ParameterCode.GuildMemberIsInvited];
            game.ServerEvents.OnGuildReceived(guild, members, invited);
        }

        /// <summary>
        /// Only DbOperationFailed raises the list-failure notice; other error codes are reported as
        /// unexpected without it. On success each guild table is wrapped in SerializableGuild, in
        /// server order, and sent with the OpenGuildList flag.
        /// </summary>
        private void HandleOperationResponseSearchGuilds(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    break;

                case ReturnCode.DbOperationFailed:
                    game.ServerEvents.OnGuildListReceivedFailed();
                    return;

                default:
                    game.OnUnexpectedOperationError(response);
                    return;
            }

            var serializedGuilds = (Dictionary<object, object>[])response.Parameters[(byte)ParameterCode.GuildListData];
            var guilds = new List<SerializableGuild>();
            foreach (Dictionary<object, object> data in serializedGuilds)
            {
                guilds.Add(new SerializableGuild(data));
            }

            var openGuildsOnly = (bool)response.Parameters[(byte)ParameterCode.OpenGuildList];
            game.ServerEvents.OnGuildListReceived(guilds, openGuildsOnly);
        }

        /// <summary>
        /// A non-success code, or any of the five required arrays missing, takes the failure path.
        /// That path reports the unexpected error before OnFacebookFriendsDataFailure. Otherwise
        /// the five parallel arrays are passed together in SocialFriendsEventArgs, ids first.
        /// </summary>
        private void HandleOperationResponseGetFacebookFriendsData(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            if (returnCode != ReturnCode.Success ||
                !response.Parameters.ContainsKey((byte)ParameterCode.FacebookFriendIds) ||
                !response.Parameters.ContainsKey((byte)ParameterCode.PlayerNames) ||
                !response.Parameters.ContainsKey((byte)ParameterCode.GuildNames) ||
                !response.Parameters.ContainsKey((byte)ParameterCode.LastLoginTime) ||
                !response.Parameters.ContainsKey((byte)ParameterCode.HeroDefinitionIds))
            {
                game.OnUnexpectedOperationError(response);
                game.ServerEvents.OnFacebookFriendsDataFailure();
            }
            else
            {
                string[] facebookIdParams = (string[])response.Parameters[(byte)ParameterCode.FacebookFriendIds];
                string[] playerNamesParams = (string[])response.Parameters[(byte)ParameterCode.PlayerNames];
                string[] guildNamesParams = (string[])response.Parameters[(byte)ParameterCode.GuildNames];
                string[] lastLoginTimesParams = (string[])response.Parameters[(byte)ParameterCode.LastLoginTime];
                int[] heroDefinitionIdsParams = (int[])response.Parameters[(byte)ParameterCode.HeroDefinitionIds];

                game.ServerEvents.OnFacebookFriendsDataReceived(new SocialFriendsEventArgs(facebookIdParams, playerNamesParams,
                guildNamesParams, lastLoginTimesParams, heroDefinitionIdsParams));
            }
        }

        /// <summary>
        /// Same checks and argument order as the other friends-data handler, with ids read from the
        /// same FacebookFriendIds parameter. Only the success and failure callbacks differ.
        /// </summary>
        private void HandleOperationResponseGetGameCenterFriendsData(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            if (returnCode != ReturnCode.Success ||
                !response.Parameters.ContainsKey((byte)ParameterCode.FacebookFriendIds) ||
                !response.Parameters.ContainsKey((byte)ParameterCode.PlayerNames) ||
                !response.Parameters.ContainsKey((byte)ParameterCode.GuildNames) ||
                !response.Parameters.ContainsKey((byte)ParameterCode.LastLoginTime) ||
                !response.Parameters.ContainsKey((byte)ParameterCode.HeroDefinitionIds))
            {
                game.OnUnexpectedOperationError(response);
                game.ServerEvents.OnGameCenterFriendsDataFailure();
            }
            else
            {
                string[] gameCenterIdParams = (string[])response.Parameters[(byte)ParameterCode.FacebookFriendIds];
                string[] playerNamesParams = (string[])response.Parameters[(byte)ParameterCode.PlayerNames];
                string[] guildNamesParams = (string[])response.Parameters[(byte)ParameterCode.GuildNames];
                string[] lastLoginTimesParams = (string[])response.Parameters[(byte)ParameterCode.LastLoginTime];
                int[] heroDefinitionIdsParams = (int[])response.Parameters[(byte)ParameterCode.HeroDefinitionIds];

                game.ServerEvents.OnGameCenterFriendsDataReceived(new SocialFriendsEventArgs(gameCenterIdParams, playerNamesParams, 
                guildNamesParams, lastLoginTimesParams, heroDefinitionIdsParams));
            }
        }

        /// <summary>
        /// Success raises the created event with the new guild, then the completion event. The
        /// listed guild errors raise only the completion event. Unlisted codes raise it before
        /// being reported as unexpected, so OnGuildOperationComplete fires for every return code.
        /// </summary>
        private static void HandleOperationResponseCreateGuild(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var serializedGuild = (Dictionary<object, object>)response.Parameters[(byte)ParameterCode.GuildData];
                    var guild = new SerializableGuild(serializedGuild);

                    game.ServerEvents.OnGuildCreatedSuccessful(guild);
                    game.ServerEvents.OnGuildOperationComplete(returnCode);
                    break;

                case ReturnCode.GuildHasNoOwner:
                case ReturnCode.GuildHasNoAdmin:
                case ReturnCode.GuildAlreadyExists:
                case ReturnCode.GuildAlreadyOwnsMaxGuilds:
                case ReturnCode.GuildCreateTimeout:
                case ReturnCode.GuildInsufficientResources:
                case ReturnCode.GuildPlayerAlreadyInGuild:
                case ReturnCode.ErrorRequestNoAccess:
                case ReturnCode.GuildJoinDisabled:
                case ReturnCode.GuildGCNotAvailable:
                case ReturnCode.GuildWrongGCGuildName:
                    game.ServerEvents.OnGuildOperationComplete(returnCode);
                    break;

                default:
                    game.ServerEvents.OnGuildOperationComplete(returnCode);
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// GuildRequested means the join became a pending request, and only the guild id is read.
        /// Success reads both the name and the id.
        /// </summary>
        private static void HandleOperationResponseJoinGuild(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    game.ServerEvents.OnGuildJoinedSuccessful((string)response.Parameters[(byte)ParameterCode.GuildName], (string)response.Parameters[(byte)ParameterCode.GuildId]);
                    break;

                case ReturnCode.GuildRequested:
                    game.ServerEvents.OnGuildJoinRequestSent((string)response.Parameters[(byte)ParameterCode.GuildId]);
                    break;

                case ReturnCode.ErrorRequestInvalidParams:
                case ReturnCode.ErrorRequestNoAccess:
                case ReturnCode.DbOperationFailed:
                    game.ServerEvents.OnGuildJoinedFailed(returnCode);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// On success the GuildData parameter is read as a string id and logged to analytics as a
        /// GuildId pair before listeners are told. An admin trying to leave gets its own callback,
        /// and the other listed errors share OnLeaveGuildFailed.
        /// </summary>
        private static void HandleOperationResponseLeaveGuild(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var id = (string)response.Parameters[(byte)ParameterCode.GuildData];
                    Analytics.LogEvent(AnalyticsEvents.GUILD_LEAVE, new string[]{"GuildId", id});
                    game.ServerEvents.OnLeaveGuildSuccessful();
                    break;

                case ReturnCode.GuildAdminCannotLeave:
                    game.ServerEvents.OnGuildAdminLeaveFailed();
                    break;

                case ReturnCode.ErrorRequestNoAccess:
                case ReturnCode.DbOperationFailed:
                case ReturnCode.GuildPlayerNotInGuild:
                case ReturnCode.GuildLeaveDisabled:
                    game.ServerEvents.OnLeaveGuildFailed();
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }
        
        /// <summary>
        /// Combines leave and join outcomes. Success logs the leave analytics event without a guild
        /// id, then reports the join. GuildRequested and GuildAdminCannotLeave go to the same
        /// callbacks as in the single-step handlers, and the listed errors count as a failed join.
        /// </summary>
        private static void HandleOperationResponseLeaveGuildJoinGuild(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    Analytics.LogEvent(AnalyticsEvents.GUILD_LEAVE);
                    game.ServerEvents.OnGuildJoinedSuccessful((string)response.Parameters[(byte)ParameterCode.GuildName], (string)response.Parameters[(byte)ParameterCode.GuildId]);
                    break;

                case ReturnCode.GuildRequested:
                    game.ServerEvents.OnGuildJoinRequestSent((string)response.Parameters[(byte)ParameterCode.GuildId]);
                    break;

                case ReturnCode.GuildAdminCannotLeave:
                    game.ServerEvents.OnGuildAdminLeaveFailed();
                    break;

                case ReturnCode.ErrorRequestNoAccess:
                case ReturnCode.GuildPlayerAlreadyInGuild:
                case ReturnCode.GuildWrongGCGuildName:
                case ReturnCode.GuildLeaveDisabled:
                case ReturnCode.GuildJoinDisabled:
                case ReturnCode.DbOperationFailed:
                    game.ServerEvents.OnGuildJoinedFailed(returnCode);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Success and the three listed failures all reach the same callback with their return
        /// code, which then tells them apart.
        /// </summary>
        private static void HandleOperationFacebookSocialInfoAdd(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.FacebookSocialInfoInvalidSignature:
                case ReturnCode.FacebookSocialInfoCannotLinkMultipleAccounts:
                case ReturnCode.Success:
                case ReturnCode.DbOperationFailed:
                    game.ServerEvents.OnFacebookSocialInfoAddResponse(returnCode);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }
        
        /// <summary>
        /// Success and a failed verification are both accepted without any callback; other codes
        /// are unexpected.
        /// </summary>
        private static void HandleOperationGameCenterSocialInfoAdd(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.GameCenterSocialInfoVerificationFailed:
                case ReturnCode.Success:
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
           }
        }
        
        /// <summary>
        /// A success without the Inbox parameter raises nothing. The value is read with as, so a
        /// parameter of another type is forwarded as null. Failures notify and are reported as
        /// unexpected.
        /// </summary>
        private static void HandleOperationGetInboxData(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    if (response.Parameters.ContainsKey((byte)Common.ParameterCode.Inbox))
                    {
                        var inboxesSerializable = response.Parameters[(byte)Common.ParameterCode.Inbox] as Dictionary<object, object>[];
                        game.ServerEvents.OnGetInboxData(inboxesSerializable);
                    }
                    break;

                default:
                    game.ServerEvents.OnGetInboxDataFailed();
                    game.OnUnexpectedOperationError(response);
                    break;
           }
        }

        /// <summary>
        /// Both checkpoints arrive as longs, and the new achievement ids arrive as an int array
        /// copied to a list.
        /// </summary>
        private static void HandleOperationGetInboxStatus(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var lastCheckpoint = (long)response.Parameters[(byte)ParameterCode.LastCheckpoint];
                    var nextCheckpoint = (long)response.Parameters[(byte)ParameterCode.NextCheckpoint];
                    var newAchievementIds = ((int[])response.Parameters[(byte) ParameterCode.AchievementId]).ToList();
                    
                    game.ServerEvents.OnGetInboxStatus(lastCheckpoint, nextCheckpoint, newAchievementIds);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Mark-as-read, send, delete, collect and collect-all produce no output on success. Only a
        /// failure produces output, through OnUnexpectedOperationError.
        /// </summary>
        private static void HandleOperationInboxMessageMarkAsRead(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        private static void HandleOperationInboxMessageSend(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        private static void HandleOperationInboxMessageDelete(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        private static void HandleOperationInboxMessageCollect(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }
        
        private static void HandleOperationInboxMessageCollectAll(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode) response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Reads the deck index, the changed member's name from the PlayerName parameter, and its
        /// slot from Index. OnAvatarUpdated receives them in name, index, deck order.
        /// </summary>
        private static void HandleOperationChangeDeckResponse(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var deckId = (int)response.Parameters[(byte)ParameterCode.HeroDeckIndex];
                    var changedMemberId = (string) response.Parameters[(byte)ParameterCode.PlayerName];
                    var changedMemberIndex = (int) response.Parameters[(byte)ParameterCode.Index];
                    
                    game.ServerEvents.OnAvatarUpdated(changedMemberId, changedMemberIndex, deckId);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// On success the user is applied through OnGetUser before OnLevelUpSuccess receives the
        /// same SerializableUser object and the player name. The listed errors are expected
        /// failures; others are unexpected.
        /// </summary>
        private static void HandleOperationLevelUpHeroResponse(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    SerializableUser user = new SerializableUser((Dictionary<object, object>)response.Parameters[(byte)ParameterCode.User], Debug.LogError);
                    var playerName = (string)response.Parameters[(byte)ParameterCode.PlayerName];
                    game.ServerEvents.OnGetUser(user);
                    game.ServerEvents.OnLevelUpSuccess(user, playerName);
                    break;

                case ReturnCode.ErrorUserNotFound:
                case ReturnCode.ErrorHeroNotFound:
                case ReturnCode.ErrorHeroAtMaxLevel:
                case ReturnCode.ErrorNotEnoughSoftCurrency:
                case ReturnCode.InventoryInsufficientSpace:
                case ReturnCode.ErrorHeroLocked:
                case ReturnCode.DbOperationFailed:
                    game.ServerEvents.OnLevelUpHeroFailed(returnCode);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// The timestamp string from ClientTimestamp is parsed with DateTime.Parse, which throws
        /// FormatException on text it cannot read in the current culture.
        /// </summary>
        private static void HandleOperationGetGuildChatMessages(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var messages = (string[])response.Parameters[(byte)ParameterCode.Message];
                    var timestamp = (string)response.Parameters[(byte)ParameterCode.ClientTimestamp];
                    game.ServerEvents.OnGuildChatMessagesReceived(messages, DateTime.Parse(timestamp));
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Failures notify with the return code and are also reported as unexpected.
        /// </summary>
        private static void HandleOperationGetHeroSlotPacks(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var heroSlotPacks = (int[])response.Parameters[(byte)ParameterCode.HeroSlotPacks];
                    game.ServerEvents.OnGetHeroSlotPacks(heroSlotPacks);
                    break;

                default:
                    game.ServerEvents.OnGetHeroSlotPacksFailed(returnCode);
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// A missing user goes to OnUserError with the fixed key UI_USER_NOT_FOUND. Success passes
        /// the whole parameter table to RemotePlayerDataArgs.
        /// </summary>
        private void HandleOperationGetRemotePlayerStats(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var remotePlayerData = new RemotePlayerDataArgs(response.Parameters);
                    game.ServerEvents.OnGetRemotePlayerStats(remotePlayerData);
                    break;

                case ReturnCode.ErrorUserNotFound:
                    game.ServerEvents.OnUserError("UI_USER_NOT_FOUND", returnCode);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// The callback receives every return code, success included. Any non-success code is
        /// reported as unexpected afterwards.
        /// </summary>
        private void HandleOperationInvitePlayerToGuild(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            game.ServerEvents.OnInvitePlayerToGuildResponse(returnCode);
            if (returnCode != ReturnCode.Success)
            {
                game.OnUnexpectedOperationError(response);
            }
        }

        /// <summary>
        /// Raw entries are keyed by int, and each value is a table turned into a
        /// SerializableLeaderboardItem. The range array is built from the two range parameters in
        /// start, end order.
        /// </summary>
        private static void HandleOperationGetLeaderboardList(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var rawLeaderboardItems = (Dictionary<object, object>)response.Parameters[(byte)ParameterCode.LeaderboardData];
                    var rangeStart = (int)response.Parameters[(byte)ParameterCode.LeaderboardRangeStart];
                    var rangeEnd = (int)response.Parameters[(byte)ParameterCode.LeaderboardRangeEnd];
                    // The pair is the first rank returned and the total of ranks.
                    var range = new int[] { rangeStart, rangeEnd };

                    var leaderboardItems = new Dictionary<int, SerializableLeaderboardItem>();
                    foreach (var kvp in rawLeaderboardItems)
                    {
                        leaderboardItems.Add((int)kvp.Key, new SerializableLeaderboardItem((Dictionary<object, object>)kvp.Value));
                    }

                    game.ServerEvents.OnLeaderboardUserDataReceived(leaderboardItems, range);
                    break;

                default:
                    game.ServerEvents.OnLeaderboardUserDataReceivedFailed(returnCode);
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Five parallel arrays and a two-value range are read. The arguments are passed to
        /// GuildLeaderboardDataReceivedEventArgs as names, ids, levels, member counts and points,
        /// which differs from the order they are read in.
        /// </summary>
        private static void HandleOperationGetGuildLeaderboardList(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var guildNames = (string[])response.Parameters[(byte)ParameterCode.GuildName];
                    var guildIds = (string[])response.Parameters[(byte)ParameterCode.GuildId];
                    var memberCounts = (int[])response.Parameters[(byte)ParameterCode.GuildMemberCount];
                    var points = (int[])response.Parameters[(byte)ParameterCode.PointsEarned];
                    var guildLevels = (int[])response.Parameters[(byte)ParameterCode.GuildLevel];
                    var rangeStart = (int)response.Parameters[(byte)ParameterCode.LeaderboardRangeStart];
                    var rangeEnd = (int)response.Parameters[(byte)ParameterCode.LeaderboardRangeEnd];
                    var range = new int[] { rangeStart, rangeEnd };

                    game.ServerEvents.OnLeaderboardGuildDataReceived(new GuildLeaderboardDataReceivedEventArgs(guildNames, guildIds, guildLevels, memberCounts, points, range));
                    break;

                default:
                    game.ServerEvents.OnLeaderboardGuildDataReceivedFailed(returnCode);
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Each difficulty table becomes a SerializableEventDifficulty in server order. Failures
        /// notify and are reported as unexpected.
        /// </summary>
        private static void HandleGetEventDifficultyBlockInfoResponse(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode) response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var rawBlockInfoData = (Dictionary<object, object>[]) response.Parameters[(byte) ParameterCode.EventDifficultyData];
                    var blockInfo = new List<SerializableEventDifficulty>();
                    
                    foreach (var difficultyData in rawBlockInfoData)
                    {
                        blockInfo.Add(new SerializableEventDifficulty(difficultyData));
                    }
                    
                    game.ServerEvents.OnGetEventDifficultyBlockInfo(new BlockInformationReceivedEventArgs(blockInfo));
                    break;
                
                default:
                    game.ServerEvents.OnGetEventDifficultyBlockInfoFailed();
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }
        
        /// <summary>
        /// Each presence table from the Parameters array becomes a
        /// SerializableEventDifficultyPresence, in server order.
        /// </summary>
        private static void HandleGetEventPresenceResponse(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode) response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    
                    List<SerializableEventDifficultyPresence> difficultyPresence = new List<SerializableEventDifficultyPresence>();
                    
                    foreach (Dictionary<object, object> presenceData in ((Dictionary<object, object>[])response.Parameters[(byte)ParameterCode.Parameters]))
                    {
                        difficultyPresence.Add(new SerializableEventDifficultyPresence(presenceData));
                    }

                    game.ServerEvents.OnGetEventPresence(difficultyPresence);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// The leaderboard id, rank value, rank index and total ranks are all required ints,
        /// forwarded in that order.
        /// </summary>
        private static void HandleOperationGetLeaderboardRank(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var leaderboardId = (int)response.Parameters[(byte)ParameterCode.LeaderboardId];
                    var rankValue = (int)response.Parameters[(byte)ParameterCode.RankValue];
                    var encodedRankIndex = (int)response.Parameters[(byte)ParameterCode.RankIndex];
                    var encodedTotalRanks = (int) response.Parameters[(byte) ParameterCode.TotalRanks];
                    game.ServerEvents.OnLeaderboardRankUpdated(leaderboardId, rankValue, encodedRankIndex, encodedTotalRanks);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }
        
        /// <summary>
        /// Only success goes through the shared world-load path, which also applies any User table.
        /// The two listed errors go to OnEventJoinError without touching the user.
        /// </summary>
        private void HandleOperationResponseEnterEvent(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode) response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    HandleOperationResponseForClientToLoadWorld(game,response);
                    break;
                case ReturnCode.ErrorNotHighEnoughLevelToEnterDungeon:
                case ReturnCode.DialogDungeonNotInitialised:
                    game.ServerEvents.OnEventJoinError(returnCode);
                    break;
                
                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }
        
        private static void HandleOperationKickPlayerFromGuild(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    break;

                default:
                    break;
            }
        }
        
        private static void HandleOperationPromotePlayerInGuild(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// A rejected name may carry an Error string. TryGetValue leaves err null when it is
        /// absent, and as string with ?? turns both a missing value and a non-string value into an
        /// empty string.
        /// </summary>
        private static void HandleOperationChangePlayerNameResponse(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    game.ServerEvents.OnPendingPlayerNameAccepted();
                    break;

                default:
                    object err = null;
                    response.Parameters.TryGetValue((byte)ParameterCode.Error, out err);
                    game.ServerEvents.OnPendingPlayerNameRejected(err as string ?? string.Empty, returnCode);
                    break;
            }
        }

        /// <summary>
        /// Handles the response to the EnterExitTrigger and CancelEnterExitTrigger operation.
        /// 
        /// The client may send this operation quite often for things such as merchants and 
        /// hubs that have players walk into them. It's possible for the trigger to disappear 
        /// while we still apparently overlap it in which case we ignore the response here. 
        /// Target out of range indicates this.
        /// </summary>
        private static void HandleEnterExitTriggerResponse(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode) response.ReturnCode;

            switch (returnCode)
            {
                case ReturnCode.Success:
                    break;

                case ReturnCode.ErrorTargetOutOfRange:
                {
                    var operationCode = response.OperationCode;
                    game.Listener.LogDebug("Target out of range response for " + (OperationCode) operationCode);
                    break;
                }
                
                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Any non-success code is reported and ends the call. On success the deck index and the
        /// UserHeroDeck table, wrapped in SerializableDeck, go to ServerEvents.UpdateDeck.
        /// </summary>
        private static void HandleOperationUpdateDeck(Game game, OperationResponse response)
        {
            if (response.ReturnCode != (byte)ReturnCode.Success)
            {
                game.OnUnexpectedOperationError(response);
                return;
            }
            
            var deckIndex = (int) response.Parameters[(byte) ParameterCode.HeroDeckIndex];
            var deck = new SerializableDeck( (Dictionary<object, object>) response.Parameters[(byte) ParameterCode.UserHeroDeck]);
            
            game.ServerEvents.UpdateDeck(deckIndex, deck);
        }

        /// <summary>
        /// The whole response parameter table goes to the shared achievement parser, the same one
        /// the AchievementData event uses.
        /// </summary>
        private static void HandleOperationGetUserAchievementData(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    SharedGameLogicStrategy.HandleAchievementData(game, (Dictionary<Byte, Object>)response.Parameters);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Rewards are built with GetAchievementRewardsFromResponse, as in the claim handler. Not
        /// having enough premium currency is an expected failure; other codes are unexpected.
        /// </summary>
        private static void HandleOperationSkipAchievement(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode) response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var achievementRewards = GetAchievementRewardsFromResponse(response);
                    game.ServerEvents.OnSkipAchievementSuccess(achievementRewards);
                    break;

                case ReturnCode.ErrorNotEnoughPremiumCurrency:
                    game.ServerEvents.OnSkipAchievementFailure(returnCode);
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }
        
        /// <summary>
        /// A failed claim notifies with the return code and is also reported as unexpected.
        /// </summary>
        private static void HandleOperationClaimAchievementReward(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    var achievementRewards = GetAchievementRewardsFromResponse(response);
                    game.ServerEvents.OnClaimAchievementRewardSuccess(achievementRewards);
                    break;

                default:
                    game.ServerEvents.OnClaimAchievementRewardFailure(returnCode);
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Builds rewards from two required parameters: an item table mapping item id to quantity,
        /// and an array of hero ids. For example, items {12: 3, 40: 1} and heroes [7] give two
        /// PremiumItem entries, 12 x3 and 40 x1, plus a hero list of [7]. Item order follows the
        /// table's enumeration order.
        /// </summary>
        private static AchievementRewardsEventArgs GetAchievementRewardsFromResponse(OperationResponse response)
        {
            var itemRewardDictionary = (Dictionary<object, object>)response.Parameters[(byte) ParameterCode.AchievementItemRewards];
            var itemRewards = itemRewardDictionary
                .Select(x => new PremiumItem {ItemId = (int) x.Key, Quantity = (int) x.Value}).ToList();
            
            var heroIds = ((int[])response.Parameters[(byte) ParameterCode.HeroSlotPackItemIds]).ToList();
            
            return new AchievementRewardsEventArgs(itemRewards, heroIds);
        }

        /// <summary>
        /// Every non-success code goes to OnSellHeroFailure, and none is reported as unexpected.
        /// Success reads the soft currency earned as an int.
        /// </summary>
        private static void HandleOperationSellHeroes(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            if (returnCode == ReturnCode.Success)
            {
                var amountEarned = (int) response.Parameters[(byte) ParameterCode.SoftCurrencyEarning];
                game.ServerEvents.OnSellHeroSuccess(new SellHeroEventArgs(amountEarned));
            }
            else
            {
                game.ServerEvents.OnSellHeroFailure(returnCode);
            }
        }
        
        /// <summary>
        /// Every non-success code goes to OnEvolveHeroFailed, with no unexpected-error report.
        /// </summary>
        private static void HandleOperationEvolveHero(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode) response.ReturnCode;
            if (returnCode == ReturnCode.Success)
            {
                game.ServerEvents.OnEvolveHeroSuccess();
            }
            else
            {
                game.ServerEvents.OnEvolveHeroFailed(returnCode);
            }
        }

        private void HandleOperationThrowItem(Game game, OperationResponse response)
        {
            ReturnCode returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                // Throwing while carrying nothing raises OnThrowingNothing, and a plain Failed
                // code is dropped.
                case ReturnCode.ErrorNotCarryingAnyItem:
                    game.ServerEvents.OnThrowingNothing();
                    break;

                case ReturnCode.Failed:
                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }

        /// <summary>
        /// Every non-success code goes to the open-failed callback with that code.
        /// </summary>
        private void HandleOperationResponseOpenCookedSummoningCrystal(Game game, OperationResponse response)
        {
            var returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:
                    game.ServerEvents.OnCookedSummoningCrystalOpened();
                    break;

                default:
                    game.ServerEvents.OnCookedSummoningCrystalOpenFailed(returnCode);
                    break;
            }
        }

        /// <summary>
        /// A null event list becomes an empty list, so OnGetEventInfo never receives null. A
        /// database load error goes to OnGenericServerError instead of the unexpected-error path.
        /// </summary>
        private void HandleOperationGetEventInfo(Game game, OperationResponse response)
        {
            var returnCode = (ReturnCode)response.ReturnCode;
            switch (returnCode)
            {
                case ReturnCode.Success:

                    var rawDataList =
                        (Dictionary<object, object>[])response.Parameters[(byte) ParameterCode.Parameters];

                    var eventInfoList = new List<SerializableEventInfo>();

                    if (rawDataList != null)
                    {
                        eventInfoList = rawDataList.Select(x => new SerializableEventInfo(x)).ToList();
                    }

                    game.ServerEvents.OnGetEventInfo(eventInfoList);

                    break;

                case ReturnCode.ErrorCantLoadSerializedDatabase:

                    game.ServerEvents.OnGenericServerError(returnCode);

                    break;

                default:
                    game.OnUnexpectedOperationError(response);
                    break;
            }
        }
#endregion
        /// <summary>
        /// Thin wrapper so that error logging in this class goes through game.Listener.
        /// </summary>
        private static void LogError(Game game, string warningMessage)
        {
            game.Listener.LogError(warningMessage);
        }
        
        /// <summary>
        /// Reads an item's type byte and int id from the event under the given parameter codes and
        /// looks the item up in game.Actors. A miss returns false and, unless error is false, logs
        /// the id, the ItemType name and the EventCode. The destroy, subscribe, unsubscribe,
        /// properties-set, projectile-target and auto-target lookups pass false.
        /// </summary>
        private static bool TryGetItem(Game game, EventData eventData, ParameterCode type, ParameterCode id, out Item item, bool error = true)
        {
            byte itemType = (byte)eventData[(byte)type];
            int itemId = (int)eventData[(byte)id];
            if (game.Actors.TryGetItem(itemType, itemId, out item))
            {
                return true;
            }
            if (error)
            {
                LogError(game, "Nonexistent item " + itemId + " of item type " + (ItemType)itemType + " for event " + (EventCode)eventData.Code);
            }
            return false;
        }
    }
}
