/*
 * Static guild limits, member status and privacy enums, plus a mapping from a member status to a
 * localization key string.
 */
namespace Photon.MmoDemo.Common
{
    public static class Guild
    {
        public static readonly int MaxGuildNameLength = 20;
        public static readonly int MaxGuildDescriptionLength = 80;
        
        public enum MemberStatus { None, Member, Admin, Left };

        public enum Privacy { Public, Private };

        public static string GetLocalizableMemberStatus(Guild.MemberStatus status)
        {
            switch (status)
            {
                case Guild.MemberStatus.Member:
                    return "GUILDMEMBERSTATUS_MEMBER";
                case Guild.MemberStatus.Admin:
                    return "GUILDMEMBERSTATUS_ADMIN";
                // None, Left and any out-of-range cast value all fall through to the unknown key.
                default:
                    return "GUILDMEMBERSTATUS_UNKNOWN";
            }
        }
    }
    
}
