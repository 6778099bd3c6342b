namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Stored as a byte, so values must stay within 0 to 255; 5 to 7 are unused and must not be
    /// reused by mistake.
    /// </summary>
    public enum RedisMessageType : byte
    {
        Normal = 0,
        GuildAdminKick = 1,
        GuildAdminPromote = 2,
        GuildAdminJoin = 3,
        GuildAdminLeave = 4,
        ServerShutdownCountdown = 8,
        ServerWelcome = 9,
        ServerDebug = 10,
        LinkGuardian = 11,
        Level = 12,
        ZodiacSignEvolution = 13,
        /// <summary>
        /// Second names the guild chat uses for the types above.
        /// </summary>
        Chat = Normal,
        Kick = GuildAdminKick,
        Promote = GuildAdminPromote,
        Join = GuildAdminJoin,
        Leave = GuildAdminLeave,
    }
}
