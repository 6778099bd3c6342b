/// <summary>
/// Names the operations a wait spinner is shown for, mostly server requests about guilds,
/// leaderboards, purchases, heroes and achievements.
/// </summary>
public enum WaitSpinnerReason
{
	/// <summary>
	/// Numbering starts at 1 and each later member is one higher, so no member equals zero, which
	/// is the value default(WaitSpinnerReason) holds.
	/// </summary>
	GetServerVersion = 1,
    GetEventDifficultyBlockInfo,
    GetCurrentEventRewardData,
    GetGuild,
    CreateGuild,
    JoinGuild,
    LeaveGuild,
    GuildPromote,
    GuildKick,
    GetInboxData,
    GachaPull,
    LevelUpHero,
    GetLeaderboardRank,
    GetLeaderboardList,
    GetGuildLeaderboardList,
    DisplayMyLeaderboardRank,
    DisplayMyGuildLeaderboardRank,
    SearchGuilds,
    ChangePlayerName,
    GachaModelsReady,
	FacebookLogin,
    OpenTransaction,
    IAPTransaction,
    FBGetFriends,
    GetMoreLeaderboardResults,
    GetCurrencyPacks,
    SyncFacebookStatus,
    LeaveGuildJoinGuild,
    GetFriendsData,
    SellHero,
    GetHeroSlotPacks,
    PurchaseHeroSlotPacks,
    PurchaseSummoningCrystal,
    BeginSummonCrystal,
    ClaimAchievementReward,
    SkipAchievement,
    UnlockSummonSlot,
    CrystalSlotted,
    RefreshInventory,
    GetEventInfo,
    SpeedupCrystalSummon,
    EvolveHero,
}
