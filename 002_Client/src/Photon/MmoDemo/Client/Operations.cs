/*
 * Builds the parameter dictionaries for the client's requests to the server and hands each one to
 * the shared Game instance for sending. Each public method puts its arguments under byte keys
 * taken from ParameterCode. In most places it casts enums to int, byte or short, and it leaves
 * optional keys out when a value is absent. Two private helpers pick the transport:
 * SendItemOperation sends reliably on Settings.ItemChannel and does nothing while Game is null,
 * and SendPeerOperation sends reliably on Settings.OperationChannel. Both substitute an empty
 * dictionary when none is given. Move alone calls Game.SendOperation itself, so it can use
 * Settings.UnreliableChannel and a reliability flag chosen by the caller. A few methods also
 * record analytics before they send.
 */
using System;
using System.Collections.Generic;
using Photon.MmoDemo.Common;

namespace Photon.MmoDemo.Client
{
    public static class Operations
    {
        /// <summary>
        /// This is the only state the class shares. SendItemOperation checks it for null, but
        /// SendPeerOperation and Move dereference it directly, so it has to be assigned before
        /// those paths run.
        /// </summary>
        public static Game Game { get; set; }

        #region "Sending Operations To Handler Threads"
        /// <summary>
        /// Items need their operations to be handled in the world-instance thread
        /// </summary>
        /// <param name="opCode"></param>
        /// <param name="data"></param>
        private static void SendItemOperation(OperationCode opCode, Dictionary<byte, object> data = null)
        {
            // While no Game is assigned, the request is dropped without any error and without
            // being queued. Item operations issued before setup are therefore lost.
            if (Game == null)
            {
                return;
            }

            // Operations that have no parameters pass null or omit the argument. An empty
            // dictionary is sent in that case, so Game.SendOperation always receives a collection.
            if (data == null)
            {
                data = new Dictionary<byte, object>();
            }

            // The true argument asks for reliable delivery. Every item operation shares
            // Settings.ItemChannel.
            Game.SendOperation(opCode, data, true, Settings.ItemChannel);
        }

        /// <summary>
        /// Peer operations are sent on the operation channel (not the world-instance thread)
        /// </summary>
        /// <param name="opCode"></param>
        /// <param name="data"></param>
        private static void SendPeerOperation(OperationCode opCode, Dictionary<byte, object> data = null)
        {
            // This null substitution matches SendItemOperation, so callers without parameters can
            // omit the argument.
            if (data == null)
            {
                data = new Dictionary<byte, object>();
            }

            // Peer operations go reliably on Settings.OperationChannel, a separate channel from
            // the one SendItemOperation uses. There is no null check on Game before this call.
            Game.SendOperation(opCode, data, true, Settings.OperationChannel);

        }
        #endregion

        public static void AddInterestArea(byte cameraId, float[] position, float[] viewDistanceEnter, float[] viewDistanceExit)
        {
            // All four keys are always sent. CameraId names the interest area, and
            // MoveInterestArea and RemoveInterestArea send the same key to address it later.
            var opParams = new Dictionary<byte, object> { {(byte)ParameterCode.CameraId, cameraId},
                                                          {(byte)ParameterCode.ViewDistanceEnter, viewDistanceEnter},
                                                          {(byte)ParameterCode.ViewDistanceExit, viewDistanceExit},
                                                          {(byte)ParameterCode.Position, position}};
            SendItemOperation(OperationCode.AddInterestArea, opParams);
        }

        public static void AttachInterestArea(int itemId, byte? itemType)
        {
            var opParams = new Dictionary<byte, object>();
            // An itemId of 0 counts as not given and its key is omitted, so 0 cannot be sent as a
            // real id. With both arguments absent, the operation goes out with an empty
            // dictionary.
            if (itemId != 0)
            {
                opParams.Add((byte)ParameterCode.ItemId, itemId);
            }
            if (itemType.HasValue)
            {
                opParams.Add((byte)ParameterCode.ItemType, itemType.Value);
            }
            SendItemOperation(OperationCode.AttachInterestArea, opParams);
        }

        public static void DetachInterestArea()
        {
            // Sent with no parameters; SendItemOperation supplies the empty dictionary.
            SendItemOperation(OperationCode.DetachInterestArea);
        }

        public static void ExitWorld()
        {
            // This goes on the peer channel. ExitDungeon, by contrast, sends ExitWorldInstance on
            // the item channel.
            SendPeerOperation(OperationCode.ExitWorld);
        }

        public static void GetStartingWorld(int clientTutorialDungeonVersion)
        {
            // The client's tutorial dungeon version is the only parameter sent.
            var opParams = new Dictionary<byte, object>{ { (byte)ParameterCode.ClientTutorialDungeonVersion, clientTutorialDungeonVersion } };

            SendPeerOperation(OperationCode.GetStartingWorld, opParams);
        }

        public static void Authenticate(string secret, string facebookAccessToken, Platform platform)
        {
            // The API version is read through Game rather than passed in, and the Platform enum is
            // cast to int before boxing. All four keys are present on every call, even when the
            // access token is null.
            var opParams = new Dictionary<byte, object> {{(byte)ParameterCode.ApiVersion, Game.ClientApiVersion},
                                                         {(byte)ParameterCode.PlayerCredentialSecret, secret},
                                                         {(byte)ParameterCode.FacebookAccessToken, facebookAccessToken},
                                                         {(byte)ParameterCode.Platform, (int)platform}};
            SendPeerOperation(OperationCode.AuthenticateNetwork, opParams);
        }

        public static void GetProperties(int itemId, byte itemType, int? knownRevision)
        {
            // ItemId and ItemType are always sent, and KnownRevision is added only when the caller
            // has one. For example, null sends two keys and 5 sends three.
            var opParams = new Dictionary<byte, object> {{(byte)ParameterCode.ItemId, itemId},
                                                         {(byte)ParameterCode.ItemType, itemType}};
            if (knownRevision.HasValue)
            {
                opParams.Add((byte)ParameterCode.KnownRevision, knownRevision.Value);
            }

            SendItemOperation(OperationCode.GetEntityData, opParams);
        }

        /// <summary>
        /// Provide desired position and let the world-instance determine the actual position that we are allowed to go to.
        /// </summary>
        public static void Move(int itemId, byte? itemType, float[] position, float[] rotation, float[] velocity, int timeStamp, bool sendReliable)
        {
            // Compress rotation from 12 bytes to 1.
            var quaternion = new SerializableQuaternion(rotation);
            var euler = quaternion.ToEuler();
            // The Euler X component goes through Compression.NormalizeAngle, is scaled by 255 and
            // is truncated by the byte cast. If NormalizeAngle returned 0.5, the result would be
            // 127.5, which becomes 127. This single byte is sent under RotationY.
            var y = (byte)(Compression.NormalizeAngle(euler.X) * 255f);

            // Velocity is packed by Compression.VelocityToShortArray from a SerializableVector3
            // built from the array. Position, by contrast, is sent as the raw float array.
            var opParams = new Dictionary<byte, object> {
                                                            {(byte)ParameterCode.TimeStamp, timeStamp},
                                                            {(byte)ParameterCode.Position, position},
                                                            {(byte)ParameterCode.RotationY, y},
                                                            {(byte)ParameterCode.Velocity, Compression.VelocityToShortArray(new SerializableVector3(velocity))},
                                                        };

            // A zero id or a null type leaves the matching key out, the same rule
            // AttachInterestArea applies.
            if (itemId != default(int))
            {
                opParams.Add((byte)ParameterCode.ItemId, itemId);
            }

            if (itemType.HasValue)
            {
                opParams.Add((byte)ParameterCode.ItemType, itemType.Value);
            }
            // This bypasses both helpers, so the channel is Settings.UnreliableChannel and
            // reliability follows the caller's sendReliable flag instead of always being true.
            Game.SendOperation(OperationCode.Move, opParams, sendReliable, Settings.UnreliableChannel);
        }

        public static void MoveInterestArea(byte cameraId, float[] position)
        {
            // Only the camera id and the new position are sent. View distances go separately,
            // through AddInterestArea or SetViewDistance.
            var opParams = new Dictionary<byte, object> { {(byte)ParameterCode.CameraId, cameraId},
                                                          {(byte)ParameterCode.Position, position}};
            SendItemOperation(OperationCode.MoveInterestArea, opParams);
        }

        public static void RemoveInterestArea(byte cameraId)
        {
            // The camera id is the only key. It must match the CameraId used when AddInterestArea
            // created the area.
            var opParams = new Dictionary<byte, object> { {(byte)ParameterCode.CameraId, cameraId} };
            SendItemOperation(OperationCode.RemoveInterestArea, opParams);
        }

        public static void SetViewDistance(float[] viewDistanceEnter, float[] viewDistanceExit)
        {
            // No CameraId key is included here, unlike AddInterestArea, so the request does not
            // name any particular interest area.
            var opParams = new Dictionary<byte, object> { {(byte)ParameterCode.ViewDistanceEnter, viewDistanceEnter},
                                                          {(byte)ParameterCode.ViewDistanceExit, viewDistanceExit}};
            SendItemOperation(OperationCode.ChangeViewDistance, opParams);
        }

        public static void SetTarget(Item targetItem)
        {
            var opParams = new Dictionary<byte, object>();
            // A null target still sends SetTarget, but with an empty dictionary. A non-null target
            // contributes both its Id and its Type.
            if (targetItem != null)
            {
                opParams.Add((byte)ParameterCode.TargetId, targetItem.Id);
                opParams.Add((byte)ParameterCode.TargetType, targetItem.Type);
            }
            SendItemOperation(OperationCode.SetTarget, opParams);
        }

        public static void Interact(int targetId, byte targetType, float[] position, float[] rotation)
        {
            // All four keys are always sent. Rotation is sent here as the full array, not
            // compressed to a byte as in Move.
            var opParams = new Dictionary<byte, object> { {(byte)ParameterCode.TargetId, targetId},
                                                          {(byte)ParameterCode.TargetType, targetType},
                                                          {(byte)ParameterCode.Position, position},
                                                          {(byte)ParameterCode.Rotation, rotation} };
            SendItemOperation(OperationCode.Interact, opParams);
        }

        public static void ThrowItem(float[] desiredWorldPosition)
        {
            // The position is sent exactly as the caller gives it; nothing here adjusts or checks
            // it.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.Position, desiredWorldPosition } };
            SendItemOperation(OperationCode.ThrowItem, opParams);
        }

        public static void SendDeckUpdate(int deckIndex, SerializableDeck deck)
        {
            // A null deck throws ArgumentNullException before any dictionary is built, so the
            // deck.Serialize call below only runs on a real deck.
            if (deck == null)
            {
                throw new ArgumentNullException("deck");
            }

            // The deck travels as the value returned by deck.Serialize, together with the slot
            // index it belongs to.
            var opParameters = new Dictionary<byte, object> { { (byte)ParameterCode.DeckIndex, deckIndex },
                                                              { (byte)ParameterCode.Deck, deck.Serialize() }  };
            SendItemOperation(OperationCode.SendDeckUpdate, opParameters);
        }

        public static void GetIAPList()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.GetIAPList);
        }

        public static void VerifyIAPPurchase(int definitionId, int quantity, string transactionId, string transactionReceipt, bool isSandbox, string signature = "")
        {
            // Every key is always present. The signature defaults to an empty string, so callers
            // that omit it still send that key with an empty value.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.InAppProductId, definitionId },
                                                          { (byte)ParameterCode.Quantity, quantity },
                                                          { (byte)ParameterCode.IAPTransactionId, transactionId },
                                                          { (byte)ParameterCode.IAPTransactionReceipt, transactionReceipt },
                                                          { (byte)ParameterCode.IAPIsSandbox, isSandbox },
                                                          { (byte)ParameterCode.GoogleIAPSignature, signature }};

            SendItemOperation(OperationCode.VerifyIAPPurchase, opParams);
        }

        public static void GetPremiumCurrencyBalance()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.GetPremiumCurrencyBalance);
        }

        public static void InitiatePremiumPackPurchase(int premiumPackId, bool useSoftCurrency = false)
        {
            // useSoftCurrency defaults to false and is always sent, so that key appears on every
            // request.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.PremiumPackId, premiumPackId }, 
                                                          { (byte)ParameterCode.UseSoftCurrency, useSoftCurrency } };

            SendItemOperation(OperationCode.InitiatePremiumPackPurchase, opParams);
        }

        public static void PurchaseCrystalAndSummonImmediate(int crystalId)
        {
            // The crystal id travels under the PremiumPackId key, the same key
            // InitiatePremiumPackPurchase uses for a pack id; the operation code tells them apart.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.PremiumPackId, crystalId } };

            SendItemOperation(OperationCode.PurchaseCrystalSummonNow, opParams);
        }

        public static void InvokeSpell(int spellId)
        {
            // The spell id is the only parameter.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.SpellId, spellId } };

            SendItemOperation(OperationCode.InvokeSpell, opParams);
        }

        #region "Game Event Center"
        public static void GetEventDifficultyBlockInfo()
        {
            // Sent with no parameters, on the item channel rather than the peer channel used by
            // the GetCurrentEvent queries.
            SendItemOperation(OperationCode.GetEventDifficultyBlockInfo);
        }

        public static void GetEventPresence()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.GetEventPresence);
        }

        #endregion

        #region "Leaderboard Commands"

        /// <summary>
        /// Gets the Leaderboard Score entry for the local player.
        /// </summary>
        public static void GetLeaderboardRank()
        {
            // Sent with no parameters; the request itself does not identify the player.
            SendItemOperation(OperationCode.GetLeaderboardRank);
        }


        /// <summary>
        /// Gets a block of ranked Leaderboard entries.
        /// </summary>
        public static void GetLeaderboardList(int bestRank, int worstRank)
        {
            // bestRank and worstRank bound the block requested, for example 1 and 50. They are
            // sent as given, with no ordering or range check here.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.BestRank, bestRank }, 
                                                          { (byte)ParameterCode.WorstRank, worstRank } };
            SendItemOperation(OperationCode.GetLeaderboardList, opParams);
        }

        public static void DisplayMyLeaderboardRank()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.DisplayMyLeaderboardRank);
        }

        public static void GetGuildLeaderboardList(int bestRank, int worstRank)
        {
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.BestRank, bestRank }, 
                                                          { (byte)ParameterCode.WorstRank, worstRank } };
            // This uses the same BestRank and WorstRank keys as the player leaderboard; only the
            // operation code differs.
            SendItemOperation(OperationCode.GetGuildLeaderboardList, opParams);
        }

        public static void DisplayMyGuildLeaderboardRank()
        {
            // null is passed explicitly here. SendItemOperation replaces it with an empty
            // dictionary, so the result is the same as omitting the argument.
            SendItemOperation(OperationCode.DisplayMyGuildLeaderboardRank, null);
        }
        #endregion

        #region "Admin Operation Category"
        // Debug Commands
        public static void DebugSpeedupCrystalSummon(int slotIndex)
        {
            // The slot index goes under CrystalSlot and is sent on the item channel. The other
            // crystal slot operations use that key on the peer channel.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.CrystalSlot, slotIndex } };
            SendItemOperation(OperationCode.DebugSpeedupCrystalSummon, opParams);
        }

        /// <summary>
        /// Debug Command: Add an InventoryItem
        /// </summary>
        /// <param name="inventoryItemId">Id of InventoryItem.</param>
        /// <param name="count">Number to add to inventory.</param>
        public static void DebugGiveInventoryItem(int inventoryItemId, int count)
        {
            // The inventory item id travels under the general ItemId key, and the count under
            // AmountOfItems.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.ItemId, inventoryItemId }, 
                                                          { (byte)ParameterCode.AmountOfItems, count } };

            SendItemOperation(OperationCode.DebugGiveInventoryItem, opParams);
        }

        /// <summary>
        /// Debug Command: Warps you to a certain level.
        /// </summary>
        /// <param name="level">Character level.</param>
        public static void DebugSetLevel(int level)
        {
            // The requested level is the only parameter.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.Level, level } };

            SendItemOperation(OperationCode.DebugSetLevel, opParams);
        }

        public static void DebugGivePremiumCurrency(int quantity)
        {
            // The amount reuses the Quantity key that VerifyIAPPurchase also sends.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.Quantity, quantity } };

            SendItemOperation(OperationCode.DebugGivePremiumCurrency, opParams);
        }

        /// <summary>
        /// Debug Command: Add an Npc
        /// </summary>
        /// <param name="npcId">Id of Npc.</param>
        public static void DebugSpawnNpc(int npcId)
        {
            // The npc id travels under the general ItemId key.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.ItemId, npcId } };

            SendItemOperation(OperationCode.DebugSpawnNpc, opParams);
        }

        public static void DebugCompleteWorldGoals()
        {
            // An explicitly empty dictionary has the same effect as passing none.
            var opParams = new Dictionary<byte, object> { };

            SendItemOperation(OperationCode.DebugCompleteWorldGoals, opParams);
        }

        public static void RefreshInventory()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.RefreshInventory);
        }

        #endregion

        #region "Event Commands"
        /// <summary>
        /// Gets information for the currently running Event.
        /// </summary>
        public static void GetCurrentEventData()
        {
            // These four event queries go on the peer channel with no parameters, unlike
            // GetEventDifficultyBlockInfo and GetEventPresence, which use the item channel.
            SendPeerOperation(OperationCode.GetCurrentEventData);
        }

        public static void GetCurrentEventTowerData()
        {
            SendPeerOperation(OperationCode.GetCurrentEventTowerData);
        }

        public static void GetCurrentEventRewardData()
        {
            SendPeerOperation(OperationCode.GetCurrentEventRewardData);
        }

        public static void GetCurrentEventInfoData()
        {
            SendPeerOperation(OperationCode.GetCurrentEventInfoData);
        }
        #endregion

        #region "Inbox/Social Commands"

        /// <summary>
        /// Merges all facebook id of player's friends into PlayerSocial list
        /// </summary>
        public static void FacebookSocialInfoAdd(string facebookId)
        {
            // The external id is sent under the OID key. GameCenterSocialInfoAdd uses the same key
            // and differs only by operation code.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.OID, facebookId } };
            SendPeerOperation(OperationCode.AddFacebookSocialInfo, opParams);
        }

        public static void GameCenterSocialInfoAdd(string gameCenterId)
        {
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.OID, gameCenterId } };
            // The id goes under OID, just as in FacebookSocialInfoAdd.
            SendPeerOperation(OperationCode.AddGameCenterSocialInfo, opParams);
        }


        /// <summary>
        /// Gets all inbox messages for the client's player .
        /// </summary>
        public static void GetInboxData()
        {
            // Sent with no parameters on the peer channel.
            SendPeerOperation(OperationCode.GetInboxData);
        }

        public static void GetInboxStatus()
        {
            // Sent with no parameters on the peer channel.
            SendPeerOperation(OperationCode.GetInboxStatus);
        }

        /// <summary>
        /// Mark inbox messages as read using an Id list.
        /// </summary>
        /// <param name="messageIdList">List of messageIds to update the box read status for.</param>
        public static void InboxMessageMarkAsRead(List<string> messageIdList)
        {
            // ToArray copies the list into a string array before sending. An empty list produces
            // an empty array, and the request is still sent.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.MessageIdList, messageIdList.ToArray() } };
            SendPeerOperation(OperationCode.MarkInboxMessagesAsRead, opParams);
        }

        /// <summary>
        /// Send an inbox message.
        /// </summary>
        /// <param name="message">Dictionary of chat message data to send to web server.</param>
        public static void InboxMessageSend(Dictionary<object, object> message)
        {
            // The message dictionary is placed under Message as is; nothing here checks or copies
            // its entries.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.Message, message } };
            SendPeerOperation(OperationCode.SendInboxMessage, opParams);
        }

        /// <summary>
        /// Delete inbox message using message id key.
        /// </summary>
        /// <param name="messageId">Message id GUID</param>
        public static void InboxMessageDelete(string messageId)
        {
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.MessageId, messageId } };
            // The message id goes under MessageId, the same key InboxMessageCollect uses.
            SendPeerOperation(OperationCode.DeleteInboxMessage, opParams);
        }

        /// <summary>
        /// Collect inbox message using message id key.
        /// </summary>
        /// <param name="messageId">Message id GUID</param>
        public static void InboxMessageCollect(string messageId)
        {
            // The same MessageId key as InboxMessageDelete is used; only the operation code
            // differs.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.MessageId, messageId } };
            SendPeerOperation(OperationCode.CollectInboxMessage, opParams);
        }

        /// <summary>
        /// Collect all inbox messages for client's player id
        /// </summary>
        public static void InboxMessageCollectAll()
        {
            // Sent with no parameters; the request names no message ids.
            SendPeerOperation(OperationCode.CollectAllInboxMessages);
        }

        #endregion

        #region
        public static void DebugGiveAllHeroes()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.DebugUnlockAllHeroArche);
        }

        public static void DebugGiveHero(int heroId)
        {
            // The hero id is the only parameter.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.HeroId, heroId } };
            SendItemOperation(OperationCode.DebugGiveHero, opParams);
        }
        #endregion

        public static void EnterTrigger(int triggerId, byte triggerType)
        {
            // The trigger id and type reuse the ItemId and ItemType keys. ExitTrigger sends the
            // same pair under a different operation code.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.ItemId, triggerId }, 
                                                          { (byte)ParameterCode.ItemType, triggerType } };

            SendItemOperation(OperationCode.EnterTrigger, opParams);
        }

        public static void ExitTrigger(int triggerId, byte triggerType)
        {
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.ItemId, triggerId }, 
                                                          { (byte)ParameterCode.ItemType, triggerType } };

            // The key layout matches EnterTrigger, so the same id and type pair can be passed to
            // both.
            SendItemOperation(OperationCode.ExitTrigger, opParams);
        }

        public static void WorldLoaded()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.WorldLoaded);
        }

        public static void ExitDungeon()
        {
            // The game-load timestamp is recorded before the send. It is therefore taken even when
            // SendItemOperation drops the request because Game is null.
            Analytics.SetTimeStamp(Analytics.GameLoadTimeStampKey);
            SendItemOperation(OperationCode.ExitWorldInstance);
        }

        public static void DebugFindDungeon(int dungeonId, int deckPower, NpcFaction targetFaction, Affinity targetAffinity, bool shouldCreateNew, bool @private)
        {
            // All six keys are always sent, with both enums cast to int. The @private parameter
            // name escapes the C# keyword.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.DungeonId, dungeonId },
                                                          { (byte)ParameterCode.ShouldCreateNew, shouldCreateNew },
                                                          { (byte)ParameterCode.PrivateInstance, @private },
                                                          { (byte)ParameterCode.DeckPower, deckPower },
                                                          { (byte)ParameterCode.TargetFaction, (int)targetFaction },
                                                          { (byte)ParameterCode.TargetAffinity, (int)targetAffinity}
                                                        };

            SendItemOperation(OperationCode.DebugFindDungeon, opParams);
        }

        public static void ReEnterDungeon()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.ReEnterWorldInstance);
        }

        public static void GetServerVersion()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.GetServerVersion);
        }

        public static void GetRpgStats()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.GetRpgStats);
        }

        #region "Guilds"
        public static void GetGuildChatMessages(int firstMessage, int lastMessage)
        {
            // The message range reuses the leaderboard keys: firstMessage goes under BestRank and
            // lastMessage under WorstRank.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.BestRank, firstMessage }, 
                                                          { (byte)ParameterCode.WorstRank, lastMessage } };
            SendItemOperation(OperationCode.GetGuildChatMessage, opParams);
        }
        #endregion

        /// <summary>
        /// Sends chat message to world
        /// </summary>
        /// <remarks>Trims leading and trailing whitespace; empty messages are not sent.</remarks>
        /// <param name="msg">Chat message text</param>
        public static void SendChatMessage(string msg)
        {
            // A null message returns here, before Trim would be called on it.
            if (msg == null)
            {
                return;
            }

            // Trim removes leading and trailing whitespace, so "  hi  " is sent as "hi", while "
            // " becomes empty and the next check drops it.
            string cleanMsg = msg.Trim();
            if (string.IsNullOrEmpty(cleanMsg))
            {
                return;
            }

            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.Text, cleanMsg } };

            SendItemOperation(OperationCode.ChatMessageSend, opParams);
        }

        public static void RequestInteraction(Item targetItem, InteractionType type, int id)
        {
            // targetItem is dereferenced with no check, so it must not be null here, unlike in
            // SetTarget. InteractionType is cast to short, and id travels under ItemId.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.TargetId, targetItem.Id }, 
                                                          { (byte)ParameterCode.TargetType, targetItem.Type },
                                                          { (byte)ParameterCode.InteractionType, (short)type },
                                                          { (byte)ParameterCode.ItemId, id } };

            SendItemOperation(OperationCode.RequestInteraction, opParams);
        }

        public static void GetEquipment(Item item)
        {
            // The item must not be null, because its Id and Type are read directly into TargetId
            // and TargetType.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.TargetId, item.Id }, 
                                                          { (byte)ParameterCode.TargetType, item.Type } };

            SendItemOperation(OperationCode.GetEquipment, opParams);
        }

        public static void GetActiveAbilities()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.GetActiveAbilities);
        }

        #region "Events"
        public static void EnterEvent(EventDifficulty difficulty, int blockId, int deckIndex)
        {
            // Difficulty is cast to byte. The deck slot goes under DeckIndex, the same key
            // SendDeckUpdate and ChangeDeck use.
            var opParameters = new Dictionary<byte, object> { { (byte)ParameterCode.EventDifficulty, (byte)difficulty },
                                                              { (byte)ParameterCode.EventBlockId, blockId },
                                                              { (byte)ParameterCode.DeckIndex, deckIndex } };

            // As in ExitDungeon, the game-load timestamp is set before the request is handed to
            // SendItemOperation.
            Analytics.SetTimeStamp(Analytics.GameLoadTimeStampKey);
            SendItemOperation(OperationCode.EnterGameEvent, opParameters);
        }

        public static void GetWorldGoals()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.GetWorldGoals);
        }
        #endregion

        public static void GetParty()
        {
            // Sent with no parameters on the item channel.
            SendItemOperation(OperationCode.GetParty);
        }

        #region "Emotes"
        public static void Emote(int emoteId)
        {
            // The emote id travels under the InAppProductId key.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.InAppProductId, emoteId } };
            SendItemOperation(OperationCode.ChatEmote, opParams);
        }
        #endregion

        public static void GetGuild(string name, string id)
        {
            // Both keys are always present, even when name or id is null.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.KnownName, name }, 
                                                          { (byte)ParameterCode.KnownId, id } };

            SendPeerOperation(OperationCode.GetGuild, opParams);
        }

        public static void GetTopGuilds()
        {
            // Sent with no parameters on the peer channel.
            SendPeerOperation(OperationCode.GetTopGuilds);
        }

        public static void GetFacebookFriendsData(List<string> facebookFriendIds)
        {
            // A null list becomes an empty string array, so the FriendIdList key is always present
            // and never null.
            var opParameters = new Dictionary<byte, object> { { (byte)ParameterCode.FriendIdList, facebookFriendIds == null ? new string[0] : facebookFriendIds.ToArray() } };

            SendPeerOperation(OperationCode.GetFacebookFriendsData, opParameters);
        }

        public static void GetGameCenterFriendsData(List<string> gamecenterFriendIds)
        {
            // The same null handling applies here: a null list is sent as an empty array under
            // GameCenterFriendIdList.
            var opParameters = new Dictionary<byte, object> { { (byte)ParameterCode.GameCenterFriendIdList, gamecenterFriendIds == null ? new string[0] : gamecenterFriendIds.ToArray() } };

            SendPeerOperation(OperationCode.GetGameCenterFriendsData, opParameters);
        }

        #region "Guild Commands."
        public static void CreateGuild(string name, int iconGuid, string description, Guild.Privacy privacy)
        {
            // Privacy is boxed as the Guild.Privacy enum itself, not cast to int as the enums in
            // Authenticate and DebugFindDungeon are.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.KnownName, name }, 
                                                          { (byte)ParameterCode.IconGUID, iconGuid },
                                                          { (byte)ParameterCode.GuildDescription, description }, 
                                                          { (byte)ParameterCode.GuildPrivacy, privacy } };

            SendPeerOperation(OperationCode.GuildCreate, opParams);
        }

        public static void JoinGuild(string name)
        {
            // The guild is chosen by name alone, under KnownName.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.KnownName, name } };

            SendPeerOperation(OperationCode.GuildJoin, opParams);
        }

        public static void LeaveGuild()
        {
            // Sent with no parameters on the peer channel.
            SendPeerOperation(OperationCode.GuildLeave);
        }

        public static void LeaveGuildJoinGuild(string nameOfNewGuild)
        {
            // A single request carries only the new guild's name. Leaving and joining are one
            // operation code, not two separate calls.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.KnownName, nameOfNewGuild } };

            SendPeerOperation(OperationCode.GuildLeaveJoin, opParams);
        }

        public static void KickPlayerFromGuild(string userId)
        {
            // The target player goes under PlayerId.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.PlayerId, userId } };

            SendPeerOperation(OperationCode.GuildKickPlayer, opParams);
        }

        public static void PromotePlayerInGuild(string userId)
        {
            // The same PlayerId key as KickPlayerFromGuild is used; only the operation code
            // differs.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.PlayerId, userId } };

            SendPeerOperation(OperationCode.GuildPromotePlayer, opParams);
        }


        #endregion


        public static void LevelUpHero(string heroInstanceId)
        {
            // The hero is named by its instance id under HeroInstanceId.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.HeroInstanceId, heroInstanceId } };

            SendPeerOperation(OperationCode.LevelUpHero, opParams);
        }

        public static void ChangeDeck(int deckIndex)
        {
            // The deck slot goes under DeckIndex on the peer channel. SendDeckUpdate and
            // EnterEvent send that key on the item channel.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.DeckIndex, deckIndex } };

            SendPeerOperation(OperationCode.ChangeDeck, opParams);
        }

        #region "Debug Methods Used On Startup"
        public static void DebugAwardEventPoints(int amount)
        {
            // The amount goes under the Amount key.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.Amount, amount } };

            SendPeerOperation(OperationCode.DebugAwardEventPoints, opParams);
        }

        public static void DebugSetLogInCounts(int newConsecutive, int newTotal)
        {
            // Both counts are always sent together, under separate keys for consecutive and total
            // log-ins.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.NumberOfLogInsConsecutive, newConsecutive },
                                                          { (byte)ParameterCode.NumberOfLogInsTotal, newTotal } };

            SendPeerOperation(OperationCode.DebugSetLogIns, opParams);
        }

        public static void DebugResetDailyLogIn()
        {
            // Sent with no parameters on the peer channel.
            SendPeerOperation(OperationCode.DebugResetDailyLogIn);
        }

        public static void DebugCompleteCurrentEvent()
        {
            // Sent with no parameters on the peer channel.
            SendPeerOperation(OperationCode.DebugCompleteCurrentEvent);
        }
        #endregion

        #region "Debug Methods Used From Cheat Menu"
        public static void DebugUnlockAllTowerBlocks()
        {
            // Sent with no parameters on the peer channel.
            SendPeerOperation(OperationCode.DebugUnlockAllTowerBlocks);
        }

        public static void DebugKillPlayer()
        {
            // Sent with no parameters on the peer channel.
            SendPeerOperation(OperationCode.DebugKillPlayer);
        }

        public static void DisconnectClient()
        {
            // This only sends the DebugDisconnectClient operation; the method closes nothing
            // locally.
            SendPeerOperation(OperationCode.DebugDisconnectClient);
        }
        #endregion

        #region "Guild Commands"


        public static void SearchGuilds(string searchFilter)
        {
            // The filter goes under the Text key, which SendChatMessage also uses. Unlike the chat
            // text, it is not trimmed or checked for empty here.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.Text, searchFilter } };

            SendPeerOperation(OperationCode.GuildSearch, opParams);
        }

        #endregion

        public static void ChangePlayerName(string newName)
        {
            // The new name reuses the RemotePlayerName key, the same one GetRemotePlayerStats uses
            // for another player.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.RemotePlayerName, newName } };

            SendPeerOperation(OperationCode.ChangePlayerName, opParams);
        }

        public static void GetMissedMessages()
        {
            // Sent with no parameters on the peer channel.
            SendPeerOperation(OperationCode.GetMissedMessages);
        }

        #region "Open Crystals"
        public static void OpenCookedSummoningCrystal(int slotIndex)
        {
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.CrystalSlot, slotIndex } };

            // The slot index goes under CrystalSlot on the peer channel.
            SendPeerOperation(OperationCode.OpenCookedCrystal, opParams);
        }
        #endregion

        public static void CompleteTutorial(string whichTutorial)
        {
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.TutorialType, whichTutorial } };

            // The tutorial is identified by a string under TutorialType.
            SendPeerOperation(OperationCode.CompleteTutorial, opParams);
        }

        #region "Achievements"
        public static void GetUserAchievementData()
        {
            // Sent with no parameters on the peer channel.
            SendPeerOperation(OperationCode.GetUserAchievementData);
        }
        #endregion

        #region "Charge Crystals"
        public static void RushCrystalSummonCompletion(int slotIndex)
        {
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.CrystalSlot, slotIndex } };

            // This has the same key layout as OpenCookedSummoningCrystal; only the operation code
            // differs.
            SendPeerOperation(OperationCode.RushCrystalSummonCompletion, opParams);
        }

        public static void UnlockSummonSlot(int slotIndex)
        {
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.CrystalSlot, slotIndex } };

            // The slot index goes under CrystalSlot, sent with the CrystalSlotPurchased operation
            // code.
            SendPeerOperation(OperationCode.CrystalSlotPurchased, opParams);
        }

        public static void BeginCrystalSummon(int itemId, int slotIndex)
        {
            // The crystal item id goes under ItemId together with the slot it is placed in.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.ItemId, itemId }, 
                                                          { (byte)ParameterCode.CrystalSlot, slotIndex} };

            SendPeerOperation(OperationCode.CrystalSummon, opParams);
        }
        #endregion

        #region "Achievemnt Skipping"
        public static void SkipAchievement(int achievementId, int stageIndex)
        {
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.AchievementId, achievementId }, 
                                                          { (byte)ParameterCode.StageIndex, stageIndex } };

            // The achievement id and stage index are always sent as a pair.
            SendPeerOperation(OperationCode.SkipAchievement, opParams);
        }

        public static void ClaimAchievementReward(int achievementId, int stageIndex)
        {
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.AchievementId, achievementId }, 
                                                          { (byte)ParameterCode.StageIndex, stageIndex } };

            // The same AchievementId and StageIndex pair as SkipAchievement is used, under a
            // different operation code.
            SendPeerOperation(OperationCode.ClaimAchievementReward, opParams);
        }

        public static void DebugGiveHeroSlots()
        {
            // This goes on the item channel, while the neighbouring achievement operations use the
            // peer channel.
            SendItemOperation(OperationCode.DebugGiveHeroSlots);
        }

        public static void DebugClearAchievements()
        {
            // Sent with no parameters on the peer channel.
            SendPeerOperation(OperationCode.DebugClearAchievements);
        }
        #endregion

        public static void SellHeroes(params string[] heroInstanceIds)
        {
            // The params array is stored as is under HeroInstanceId. SellHeroes() sends an empty
            // array, and SellHeroes("a", "b") sends both ids in one request.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.HeroInstanceId, heroInstanceIds } };

            SendPeerOperation(OperationCode.SellHeroes, opParams);
        }

        public static void EvolveHero(string evolvingHeroInstanceId, string feederHeroInstanceId)
        {
            // The hero being evolved goes under ItemInstanceId, and the feeder hero under
            // HeroInstanceId.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.ItemInstanceId, evolvingHeroInstanceId },
                                                          { (byte)ParameterCode.HeroInstanceId, feederHeroInstanceId } };

            SendPeerOperation(OperationCode.EvolveHero, opParams);
        }

        public static void BasicAttack()
        {
            // Sent with no parameters, on the peer channel rather than the item channel.
            SendPeerOperation(OperationCode.BasicAttack);
        }

        public static void GetHeroSlotPacks()
        {
            // Sent with no parameters on the peer channel.
            SendPeerOperation(OperationCode.GetHeroSlotPacks);
        }

        public static void GetRemotePlayerStats(string userName)
        {
            // The other player is named under RemotePlayerName.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.RemotePlayerName, userName } };

            SendPeerOperation(OperationCode.GetPlayerStatsFromWeb, opParams);
        }

        public static void InvitePlayerToGuild(string userName, string sourceForAnalytics, string guildId, Guild.Privacy guildPrivacy)
        {
            // The analytics event is logged before the send, with the location, guild id and
            // privacy name as string pairs.
            Analytics.LogEvent(AnalyticsEvents.GUILD_INVITE,
                               "Location", sourceForAnalytics,
                               "GuildId", guildId,
                               "GuildPrivacy", guildPrivacy.ToString());

            // Only the invited player's name reaches the server. The guild id and privacy passed
            // in are used for analytics alone.
            var opParams = new Dictionary<byte, object> { { (byte)ParameterCode.RemotePlayerName, userName } };

            SendPeerOperation(OperationCode.InvitePlayerToJoinGuild, opParams);
        }
    }
}
