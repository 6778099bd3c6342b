// Stands in for the game's server: guilds, chat, inbox, leaderboards and friends, from the in-memory record.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Common;
using Key = Photon.MmoDemo.Common.ParameterCode;
using Attribute = Photon.MmoDemo.Common.Attribute;

namespace GameServerStandIn
{
    internal static partial class Handlers
    {
        private static readonly JsonSerializerOptions ChatJson = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        #region Guilds

        // The guild named by id or name, or the user's own when neither is given; the flag the panel reads
        // as the user's request to join outstanding.
        private static OperationResponse GetGuild(Session s, Dictionary<byte, object> p)
        {
            string name = Str(p, Key.KnownName);
            string id = Str(p, Key.KnownId);
            var guild = string.IsNullOrEmpty(name) && string.IsNullOrEmpty(id) ? s.Store.GuildOf(s.Record) : s.Store.FindGuild(name, id);
            if (guild == null) return Fail(ReturnCode.ErrorNotInGuild);
            s.Store.GuildRanking();
            var ranking = s.Store.UserRanking();
            var members = guild.Members.Select(m =>
            {
                var user = s.Store.ById[m.Key].User;
                return new SerializableGuildMember { Id = m.Key, Name = user.UserName, Status = m.Value, EventRank = ranking.IndexOf(s.Store.ById[m.Key]), EventPoints = user.EventPoints, IsOnline = s.Server.Online.ContainsKey(m.Key) }.Serialize();
            });
            return Ok(Key.GuildData, guild.Info.Serialize(), Key.GuildMemberData, members.ToArray(), Key.GuildMemberIsInvited, guild.Requests.Contains(s.Record.User.UserID));
        }

        // The best guilds, or those whose name holds the filter.
        private static OperationResponse GuildList(Session s, string filter)
        {
            var guilds = s.Store.GuildRanking().Where(x => string.IsNullOrEmpty(filter) || x.Info.Name.IndexOf(filter.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
            return Ok(Key.GuildListData, guilds.Take(GameConstants.GuildsToShow).Select(x => x.Info.Serialize()).ToArray(), Key.OpenGuildList, false);
        }

        // A new guild with the user as its admin; its name must be given, short enough and unused. The
        // avatar's guild properties come before the reply, which the client reads them on.
        private static OperationResponse CreateGuild(Session s, Dictionary<byte, object> p)
        {
            string name = (Str(p, Key.KnownName) ?? string.Empty).Trim();
            string description = (Str(p, Key.GuildDescription) ?? string.Empty).Trim();
            if (name.Length == 0) return Fail(ReturnCode.CreateGuildNameEmpty);
            if (name.Length > Guild.MaxGuildNameLength) return Fail(ReturnCode.CreateGuildNameTooLong);
            if (description.Length > Guild.MaxGuildDescriptionLength) return Fail(ReturnCode.CreateGuildDescriptionTooLong);
            if (s.Store.FindGuild(name, null) != null) return Fail(ReturnCode.GuildAlreadyExists);
            if (s.Record.GuildId != null) return Fail(ReturnCode.GuildPlayerAlreadyInGuild);
            var guild = new GuildRecord { Info = new SerializableGuild { Id = Guid.NewGuid().ToString(), Name = name, Description = description, Privacy = (Guild.Privacy)Int(p, Key.GuildPrivacy), IconId = Int(p, Key.IconGUID) } };
            guild.Members[s.Record.User.UserID] = Guild.MemberStatus.Admin;
            s.Store.Guilds[guild.Info.Id] = guild;
            s.Record.GuildId = guild.Info.Id;
            s.Store.GuildRanking();
            AvatarChanged(s, true);
            return Ok(Key.GuildData, guild.Info.Serialize());
        }

        // Joins a public guild, or a private one the user was invited to (otherwise the request is kept
        // on the guild); with leaving set, the user's guild is left first.
        private static OperationResponse JoinGuild(Session s, string name, bool leaving)
        {
            var guild = s.Store.FindGuild(name, null);
            var current = s.Store.GuildOf(s.Record);
            if (guild == null) return Fail(ReturnCode.ErrorRequestInvalidParams);
            if (current != null && (!leaving || current == guild)) return Fail(leaving ? ReturnCode.GuildPlayerAlreadyInGuild : ReturnCode.ErrorRequestNoAccess);
            if (guild.Members.Count >= GameConstants.MaxGuildSize) return Fail(ReturnCode.ErrorRequestNoAccess);
            if (guild.Info.Privacy == Guild.Privacy.Private && !s.Record.GuildInvites.Contains(guild.Info.Id))
            {
                guild.Requests.Add(s.Record.User.UserID);
                return Fail(ReturnCode.GuildRequested, Key.GuildId, guild.Info.Id);
            }

            var error = current == null ? null : Leave(s, current);
            if (error != null) return error;
            guild.Members[s.Record.User.UserID] = Guild.MemberStatus.Member;
            s.Record.GuildId = guild.Info.Id;
            s.Record.GuildInvites.Remove(guild.Info.Id);
            guild.Requests.Remove(s.Record.User.UserID);
            AvatarChanged(s, true);
            TellGuild(s, Online(s, guild), RedisMessageType.Join, s.Record.User.UserName);
            return Ok(Key.GuildName, guild.Info.Name, Key.GuildId, guild.Info.Id);
        }

        private static OperationResponse LeaveGuild(Session s, Dictionary<byte, object> p)
        {
            var guild = s.Store.GuildOf(s.Record);
            if (guild == null) return Fail(ReturnCode.GuildPlayerNotInGuild);
            var error = Leave(s, guild);
            if (error != null) return error;
            AvatarChanged(s, true);
            return Ok(Key.GuildData, guild.Info.Id);
        }

        // The only admin cannot leave while others stay; the last member leaving ends the guild, the
        // others online hear of it as a guild line.
        private static OperationResponse Leave(Session s, GuildRecord guild)
        {
            string userId = s.Record.User.UserID;
            if (guild.Members[userId] == Guild.MemberStatus.Admin && guild.Members.Count > 1 && guild.Members.Count(x => x.Value == Guild.MemberStatus.Admin) == 1)
            {
                return Fail(ReturnCode.GuildAdminCannotLeave);
            }

            guild.Members.Remove(userId);
            s.Record.GuildId = null;
            if (guild.Members.Count == 0)
            {
                s.Store.Guilds.Remove(guild.Info.Id);
            }

            TellGuild(s, Online(s, guild), RedisMessageType.Leave, s.Record.User.UserName);
            return null;
        }

        // Kicks or promotes the member named by user id, when the caller is an admin of their guild; the
        // guild's members online (the kicked one too) hear of it as a guild line, which the guild panel refreshes on.
        private static OperationResponse ManageMember(Session s, Dictionary<byte, object> p, bool promote)
        {
            var guild = s.Store.GuildOf(s.Record);
            UserRecord member;
            string id = Str(p, Key.PlayerId);
            if (guild == null || id == null || guild.Members[s.Record.User.UserID] != Guild.MemberStatus.Admin || !guild.Members.ContainsKey(id) || !s.Store.ById.TryGetValue(id, out member)) return Fail(ReturnCode.ErrorRequestNoAccess);
            if (!promote && member == s.Record) return Fail(ReturnCode.ErrorRequestNoAccess);
            var told = Online(s, guild);
            if (promote)
            {
                guild.Members[id] = Guild.MemberStatus.Admin;
            }
            else
            {
                guild.Members.Remove(id);
                member.GuildId = null;
                Session online;
                if (s.Server.Online.TryGetValue(id, out online))
                {
                    AvatarChanged(online, true);
                }
            }

            var line = TellGuild(s, told, promote ? RedisMessageType.Promote : RedisMessageType.Kick, member.User.UserName);
            return told.Contains(s) ? After(s, EventCode.ChatMessage, line) : Ok();
        }

        // The guild's members who are online.
        private static List<Session> Online(Session s, GuildRecord guild)
        {
            return s.Server.Online.Values.Where(x => guild.Members.ContainsKey(x.Record.User.UserID)).ToList();
        }

        // Sends the told, but the caller, a guild line naming the member under 43, where GuildMessage reads
        // the name it formats; returns the line for the caller's own reply.
        private static Dictionary<byte, object> TellGuild(Session s, List<Session> told, RedisMessageType type, string member)
        {
            var line = P(Key.TargetPlayerName, s.Record.User.UserName, Key.Message, string.Empty, Key.RedisMessageType, (byte)type,
                Key.CreatedTimeTestData, new Dictionary<byte, object> { { 43, member } }, Key.ChatId, Guid.NewGuid().ToString(), Key.ChatLocalType, Timestamp(DateTime.UtcNow));
            told.Where(x => x != s).ToList().ForEach(x => x.Event(EventCode.ChatMessage, line));
            return line;
        }

        // Lets the named player into the caller's guild even when it is private (which answers their request).
        private static OperationResponse InvitePlayerToGuild(Session s, Dictionary<byte, object> p)
        {
            var guild = s.Store.GuildOf(s.Record);
            var target = s.Store.FindByName(Str(p, Key.RemotePlayerName));
            if (guild == null) return Fail(ReturnCode.ErrorNotInGuild);
            if (target == null) return Fail(ReturnCode.ErrorUserNotFound);
            if (target.GuildId != null) return Fail(ReturnCode.GuildPlayerAlreadyInGuild);
            target.GuildInvites.Add(guild.Info.Id);
            guild.Requests.Remove(target.User.UserID);
            return Ok();
        }

        // Another player's name, leader, deck and the leader's strength, and how they stand to the caller's guild.
        private static OperationResponse GetRemotePlayerStats(Session s, Dictionary<byte, object> p)
        {
            var target = s.Store.FindByName(Str(p, Key.RemotePlayerName));
            if (target == null) return Fail(ReturnCode.ErrorUserNotFound);
            var leader = target.Leader;
            var hero = leader == null ? null : s.Data.Hero(leader.HeroDefinitionId);
            var guild = s.Store.GuildOf(s.Record);
            return Ok(Key.Username, target.User.UserName, Key.HeroId, leader == null ? 0 : leader.HeroDefinitionId, Key.DeckIndex, target.User.SelectedDeck,
                Key.Attack, (float)HeroStat(s.Data, leader, Attribute.Attack), Key.Health, (float)Health(s.Data, leader),
                Key.Affinity, hero == null ? 0 : (int)hero.AffinityType,
                Key.AffinityMod, 0f, Key.GuildFull, guild != null && guild.Members.Count >= GameConstants.MaxGuildSize,
                Key.InviteSent, guild != null && target.GuildInvites.Contains(guild.Info.Id), Key.AlreadyInGuild, target.GuildId != null);
        }

        #endregion

        #region Chat

        // A line to the caller's guild (kept for GetGuildChatMessages), or to their world when guildless.
        private static OperationResponse SendChatMessage(Session s, Dictionary<byte, object> p)
        {
            string text = Str(p, Key.Message);
            if (string.IsNullOrEmpty(text)) return Fail(ReturnCode.BadParameter);
            string id = Guid.NewGuid().ToString();
            string time = Timestamp(DateTime.UtcNow);
            string sender = s.Record.User.UserName;
            var guild = s.Store.GuildOf(s.Record);
            List<Session> recipients;
            if (guild != null)
            {
                guild.Chat.Add(JsonSerializer.Serialize(new Dictionary<string, string> { { "message", text }, { "time", time }, { "sender", sender }, { "id", id } }, ChatJson));
                recipients = Online(s, guild);
            }
            else
            {
                recipients = s.World == null ? new List<Session> { s } : s.World.Members.ToList();
            }

            var chat = P(Key.TargetPlayerName, sender, Key.Message, text, Key.RedisMessageType, (byte)RedisMessageType.Chat,
                Key.CreatedTimeTestData, new Dictionary<byte, object>(), Key.ChatId, id, Key.ChatLocalType, time);
            recipients.Where(x => x != s).ToList().ForEach(x => x.Event(EventCode.ChatMessage, chat));
            return recipients.Contains(s) ? After(s, EventCode.ChatMessage, chat) : Ok();
        }

        // The guild's lines from the newest back: the first to the last asked for, oldest first.
        private static OperationResponse GetGuildChatMessages(Session s, Dictionary<byte, object> p)
        {
            var guild = s.Store.GuildOf(s.Record);
            int first = Math.Max(0, Int(p, Key.BestRank));
            int count = Math.Max(0, Int(p, Key.WorstRank) - first);
            var lines = guild == null ? new string[0] : Enumerable.Reverse(guild.Chat).Skip(first).Take(count).Reverse().ToArray();
            return Ok(Key.Message, lines, Key.ClientTimestamp, Timestamp(DateTime.UtcNow));
        }

        #endregion

        #region Leaderboards

        // The first rank of a page that shows the given (zero-based) place.
        private static int Around(int index)
        {
            return Math.Max(1, index + 1 - GameConstants.MaxLeaderboardItemsPerPage / 2);
        }

        // Ranks best to worst (1-based, inclusive; a page from best when worst is lower), capped at the ranking's end.
        private static void Range(ref int best, ref int worst, int count)
        {
            best = Math.Max(1, best);
            if (worst < best)
            {
                worst = best + GameConstants.MaxLeaderboardItemsPerPage - 1;
            }

            worst = Math.Min(worst, Math.Max(count, best - 1));
        }

        private static OperationResponse GetLeaderboardRank(Session s, Dictionary<byte, object> p)
        {
            var ranking = s.Store.UserRanking();
            return Ok(Key.LeaderboardId, s.Data.Event.Id, Key.RankValue, s.Record.User.EventPoints, Key.RankIndex, ranking.IndexOf(s.Record) + 1, Key.TotalRanks, ranking.Count);
        }

        // A page of ranks; the range's end is the total of ranks, as the panel reads it to page on.
        private static OperationResponse LeaderboardList(Session s, int best, int worst)
        {
            var ranking = s.Store.UserRanking();
            Range(ref best, ref worst, ranking.Count);
            var items = new Dictionary<object, object>();
            for (int rank = best; rank <= worst; rank++)
            {
                var user = ranking[rank - 1];
                var guild = s.Store.GuildOf(user);
                items[rank] = new SerializableLeaderboardItem { UserID = user.User.UserID, UserName = user.User.UserName, GuildName = guild == null ? string.Empty : guild.Info.Name, EventPoints = user.User.EventPoints }.Serialize();
            }

            return Ok(Key.LeaderboardData, items, Key.LeaderboardRangeStart, best, Key.LeaderboardRangeEnd, ranking.Count);
        }

        // A page of guilds, the range's end the total of guilds.
        private static OperationResponse GuildLeaderboardList(Session s, int best, int worst)
        {
            var ranking = s.Store.GuildRanking();
            Range(ref best, ref worst, ranking.Count);
            var page = ranking.Skip(best - 1).Take(worst - best + 1).Select(x => x.Info).ToList();
            return Ok(Key.GuildName, page.Select(x => x.Name).ToArray(), Key.GuildId, page.Select(x => x.Id).ToArray(), Key.GuildMemberCount, page.Select(x => x.MemberCount).ToArray(),
                Key.PointsEarned, page.Select(x => x.EventPoints).ToArray(), Key.GuildLevel, page.Select(x => 1).ToArray(), Key.LeaderboardRangeStart, best, Key.LeaderboardRangeEnd, ranking.Count);
        }

        #endregion

        #region Friends

        private static OperationResponse AddFacebookSocialInfo(Session s, Dictionary<byte, object> p)
        {
            string facebookId = Str(p, Key.OID);
            if (!string.IsNullOrEmpty(facebookId) && s.Store.ById.Values.Any(x => x != s.Record && x.FacebookId == facebookId))
            {
                return Fail(ReturnCode.FacebookSocialInfoCannotLinkMultipleAccounts);
            }

            s.Record.FacebookId = facebookId;
            return Ok();
        }

        // Of the social ids given, those of known players, with their name, guild, last login and leader.
        private static OperationResponse FriendsData(Session s, string[] ids, Func<UserRecord, string> socialId)
        {
            var friends = s.Store.ById.Values.Where(x => x != s.Record && socialId(x) != null && (ids ?? new string[0]).Contains(socialId(x))).ToList();
            return Ok(Key.FacebookFriendIds, friends.Select(socialId).ToArray(), Key.PlayerNames, friends.Select(x => x.User.UserName).ToArray(),
                Key.GuildNames, friends.Select(x => s.Store.GuildOf(x) == null ? string.Empty : s.Store.GuildOf(x).Info.Name).ToArray(),
                Key.LastLoginTime, friends.Select(x => Timestamp(x.LastLogin)).ToArray(), Key.HeroDefinitionIds, friends.Select(x => x.Leader == null ? 0 : x.Leader.HeroDefinitionId).ToArray());
        }

        #endregion

        #region Inbox

        // The count of messages, the count unread, and the types of the unread ones.
        private static OperationResponse GetInboxStatus(Session s, Dictionary<byte, object> p)
        {
            var unread = s.Record.Inbox.Where(x => !x.hasBeenSeen).ToList();
            return Ok(Key.LastCheckpoint, (long)s.Record.Inbox.Count, Key.NextCheckpoint, (long)unread.Count, Key.AchievementId, unread.Select(x => (int)x.type).ToArray());
        }

        private static OperationResponse MarkInboxMessagesAsRead(Session s, Dictionary<byte, object> p)
        {
            var ids = Get<string[]>(p, Key.MessageIdList) ?? new string[0];
            s.Record.Inbox.Where(x => ids.Contains(x.id)).ToList().ForEach(x => x.hasBeenSeen = true);
            return Ok();
        }

        // Delivers the message to the user its userId names (else to the sender), who hears InboxMessageReceived.
        // What a client sends carries no payload: items and heroes come only from the game.
        private static OperationResponse SendInboxMessage(Session s, Dictionary<byte, object> p)
        {
            var serialized = Get<Dictionary<object, object>>(p, Key.Message);
            if (serialized == null) return Fail(ReturnCode.InboxMessageInvalid);
            var message = new SerializableInboxMessage(serialized);
            UserRecord recipient;
            if (message.userId == null || !s.Store.ById.TryGetValue(message.userId, out recipient))
            {
                recipient = s.Record;
            }

            message.id = string.IsNullOrEmpty(message.id) ? Guid.NewGuid().ToString() : message.id;
            message.userId = recipient.User.UserID;
            message.senderUserId = s.Record.User.UserID;
            message.payload.Clear();
            recipient.Inbox.Add(message);
            Session online;
            if (recipient == s.Record)
            {
                s.After(EventCode.InboxMessageReceived, P());
            }
            else if (s.Server.Online.TryGetValue(recipient.User.UserID, out online))
            {
                online.Event(EventCode.InboxMessageReceived, P());
            }

            return Ok();
        }

        // Grants the item and hero payloads of one message (or of every message that has some) and
        // removes the messages collected.
        private static OperationResponse CollectInbox(Session s, string id)
        {
            var messages = s.Record.Inbox.Where(x => id == null ? x.payload.Any(y => y is ItemPayload || y is HeroPayload) : x.id == id).ToList();
            if (id != null && messages.Count == 0) return Fail(ReturnCode.InboxMessageNotFound);
            foreach (var message in messages)
            {
                foreach (var item in message.payload.OfType<ItemPayload>())
                {
                    AddItems(s, item.ItemId, item.Count);
                }

                foreach (var hero in message.payload.OfType<HeroPayload>())
                {
                    AddHero(s, hero.Data);
                }

                s.Record.Inbox.Remove(message);
            }

            return UserUpdated(s);
        }

        #endregion
    }
}
