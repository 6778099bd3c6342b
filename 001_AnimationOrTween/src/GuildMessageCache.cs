/*
 * Keeps guild messages in one process-wide instance keyed by Id, so a message that arrives again
 * with the same Id replaces the earlier copy. The messages are handed out oldest first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.MmoDemo.Client;
using System.Linq;

public sealed class GuildMessageCache
{
    public static readonly GuildMessageCache Instance = new GuildMessageCache();

    private readonly Dictionary<string, GuildMessage> cache = new Dictionary<string, GuildMessage>();

    public void AddMessage(GuildMessage message)
    {
        if (message == null)
        {
            return;
        }

        // The last copy added for an Id wins; this overwrites rather than keeping the first.
        if (cache.ContainsKey(message.Id))
        {
            cache[message.Id] = message;
        }
        else
        {
            cache.Add(message.Id, message);
        }
    }

    public IEnumerable<GuildMessage> GetSortedMessages()
    {
        var messages = cache.Values.ToList();
        // Sorts a new list, so callers cannot reorder the cache. List.Sort is unstable, so
        // messages with identical times have no fixed relative order.
        messages.Sort((GuildMessage l, GuildMessage r) => l.Time.CompareTo(r.Time));
        return messages;
    }
}
