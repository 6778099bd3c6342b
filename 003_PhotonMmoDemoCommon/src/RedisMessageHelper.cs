namespace Photon.MmoDemo.Common
{
    public static class RedisMessageHelper
    {
        /// <summary>
        /// True for the messages that change a guild's roster (a member joined, left, was kicked
        /// or promoted), after which the guild's view is refreshed.
        /// </summary>
        public static bool IsGuildMessage(RedisMessageType type)
        {
            switch (type)
            {
                case RedisMessageType.GuildAdminKick:
                case RedisMessageType.GuildAdminPromote:
                case RedisMessageType.GuildAdminJoin:
                case RedisMessageType.GuildAdminLeave:
                    return true;
                default:
                    return false;
            }
        }
    }
}
