/*
 * Builds guild chat entries from either a JSON payload or a chat event, normalising sender, text,
 * timestamp and id into one record whose setters are private. Both factories return null rather
 * than throwing when the input cannot become a displayable message, and
 * GuildMessageCache.AddMessage ignores null. The constructor fills in missing pieces: the current
 * local time when no usable time string arrives, and a fresh GUID when no id arrives. That gives
 * every instance a non-empty Id to key the cache on.
 */
using System;
using System.Collections;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

public sealed class GuildMessage
{
    private GuildMessage(string sender, string message, string timeString, string id)
    {
        Sender = sender;
        Message = message;

        if (string.IsNullOrEmpty(timeString))
        {
            Time = DateTime.Now;
        }
        else
        {
            DateTime serverTime;
            if (DateTime.TryParse(timeString, out serverTime))
            {
                // A string without an offset parses with Unspecified kind, which ToLocalTime
                // treats as UTC, so server times end up local like the DateTime.Now fallbacks they
                // are sorted against.
                Time = serverTime.ToLocalTime();
            }
            else
            {
                Debug.LogWarning("Failed to parse time string " + timeString);
                Time = DateTime.Now;
            }
        }

        // A generated id never matches another message, so an id-less message is always added to
        // the cache as a new entry and never replaces one.
        Id = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id;
    }

    public string Sender { get; private set; }
    public string Message { get; private set; }
    public DateTime Time { get; private set; }
    public string Id { get; private set; }

    public static GuildMessage Create(string json)
    {
        Hashtable data = null;
        // Malformed JSON may throw inside the decoder; the exception and raw payload are logged
        // and null is returned.
        try
        {
            data = MiniJSON.jsonDecode(json) as Hashtable;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Decode Guild Message Exception: " + e + "\nPAYLOAD: " + json);
            return null;
        }

        // Valid JSON whose top level is not an object, such as an array or a bare string, fails
        // the Hashtable cast and lands here.
        if (data == null)
        {
            Debug.LogWarning("Failed to decode json string as guild message.\nPAYLOAD: " + json);
            return null;
        }

        // A missing key reads as null from the Hashtable, and a null time or id then takes the
        // constructor's fallback. A value that is present but not a string throws
        // InvalidCastException here, outside the try block.
        string message = (string)data["message"];
        string timeString = (string)data["time"];
        string sender = (string)data["sender"];
        string id = (string)data["id"];
        return new GuildMessage(sender, message, timeString, id);
    }

    public static GuildMessage Create(ChatMessageEventArgs eventArgs)
    {
        string message;
        switch (eventArgs.messageType)
        {
            case RedisMessageType.Chat:
                message = eventArgs.msg;
                break;
            // Join, Kick, Leave and Promote are built from a localised template whose single
            // argument is the formatParams entry under key 43; the `as string` cast passes null
            // when that entry is not a string.
            case RedisMessageType.Join:
                message = PriroRex.String("GuildMessage_Join",
                    Util.GetValueOrDefault(eventArgs.formatParams, 43) as string);
                break;
            case RedisMessageType.Kick:
                message = PriroRex.String("GuildMessage_Kick",
                    Util.GetValueOrDefault(eventArgs.formatParams, 43) as string);
                break;
            case RedisMessageType.Leave:
                message = PriroRex.String("GuildMessage_Leave",
                    Util.GetValueOrDefault(eventArgs.formatParams, 43) as string);
                break;
            case RedisMessageType.Promote:
                message = PriroRex.String("GuildMessage_Promote",
                    Util.GetValueOrDefault(eventArgs.formatParams, 43) as string);
                break;
            // These three types are recognised but yield no feed entry, and unlike the default
            // branch they log nothing.
            case RedisMessageType.LinkGuardian:
            case RedisMessageType.Level:
            case RedisMessageType.ZodiacSignEvolution:
                return null;
            default:
                Debug.LogWarning("unknown/unhandled guild message type " + eventArgs.messageType + " with message '" + eventArgs.msg + "'");
                return null;
        }

        return new GuildMessage(eventArgs.sender, message, eventArgs.time, eventArgs.id);
    }

    /// <summary>
    /// Adds delta to Time (a negative delta moves it earlier); because the cache sorts by Time,
    /// this can change where the message appears.
    /// </summary>
    public void AdjustTimeStamp(TimeSpan delta)
    {
        Time += delta;
    }
}
