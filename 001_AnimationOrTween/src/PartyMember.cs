using System;
using System.Collections.Generic;
using Photon.MmoDemo.Common;

/// <summary>
/// Another player in the local player's party, kept up to date from the party member events.
/// </summary>
public sealed class PartyMember
{
    /// <summary>
    /// The keys of a party member's data; Id (0) is PartyDataKey.MemberId.
    /// </summary>
    public enum HashKeyCode
    {
        Id,
        Hp,
        Alive,
        MaxHp,
        Name,
        Affinity,
        Class,
    }

    public int Id { get; set; }

    public string Name { get; set; }

    public Affinity Affinity { get; set; }

    public Weapon.AnimType Class { get; set; }

    public int Health { get; set; }

    public int MaxHealth { get; set; }

    /// <summary>
    /// Takes the values the data holds and returns the keys that were present. A member that is
    /// no longer alive has no health left.
    /// </summary>
    public static List<HashKeyCode> UpdateFromHashtable(PartyMember member, Dictionary<object, object> data)
    {
        var updated = new List<HashKeyCode>();
        foreach (KeyValuePair<object, object> entry in data)
        {
            var code = (HashKeyCode)Convert.ToInt32(entry.Key);
            switch (code)
            {
                case HashKeyCode.Id:
                    member.Id = Convert.ToInt32(entry.Value);
                    break;
                case HashKeyCode.Hp:
                    member.Health = Convert.ToInt32(entry.Value);
                    break;
                case HashKeyCode.Alive:
                    if (!(bool)entry.Value)
                    {
                        member.Health = 0;
                    }
                    break;
                case HashKeyCode.MaxHp:
                    member.MaxHealth = Convert.ToInt32(entry.Value);
                    break;
                case HashKeyCode.Name:
                    member.Name = (string)entry.Value;
                    break;
                case HashKeyCode.Affinity:
                    member.Affinity = (Affinity)Convert.ToInt32(entry.Value);
                    break;
                case HashKeyCode.Class:
                    member.Class = (Weapon.AnimType)Convert.ToInt32(entry.Value);
                    break;
                default:
                    continue;
            }
            updated.Add(code);
        }
        return updated;
    }
}
