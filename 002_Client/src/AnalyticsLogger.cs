/*
 * Declares the enums that name analytics events, tutorial steps and the screens or results logged
 * with them, plus a small struct describing a sold hero. Members without an explicit value count
 * up from the previous member by one, starting at 0. Members written as "X = Y" are aliases that
 * share Y's number, so the two names cannot be told apart once the value is stored. Which of the
 * shared names Enum.ToString returns for such a value is not defined by .NET.
 */
using System;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;
using UnityEngine;

/// <summary>
/// Every member here takes an implicit value. AUTH_SUCCESS is 0 and is also
/// default(AnalyticsEvents), and each later member is one higher. If code casts these to int or
/// stores them as numbers, inserting or reordering a member changes the value of every member after
/// it.
/// </summary>
public enum AnalyticsEvents
{
	AUTH_SUCCESS,
	CLIENT_OUT_OF_DATE,
	MASTER_DISCONNECT,
	DISCONNECT,
	OPERATION_ERROR,
	WAIT_SPINNER_TIMEOUT,
	TUT_STEP,
	GAME_LAUNCHED,
	GAME_LOAD,
	GAME_LOAD_START,
	VISIT_ACHIEVEMENTS_PANEL,
	ACHIEVEMENT_COMPLETE,
	CLAIM_ACHIEVEMENT_REWARD,
	SKIP_ACHIEVEMENT,
	SKIP_ACHIEVEMENT_FAILURE,		
	GUILD_JOIN,
	GUILD_LEAVE,
    GUILD_CREATE,
    GUILD_INVITE,
    GUILD_REQUEST_INVITE,
	DUNGEON_START,
	DUNGEON_DEATH,
	DUNGEON_QUIT,
	DUNGEON_COMPLETE,
	DUNGEON_REVIVE,
	DUNGEON_OBJECTIVE,	
	IAPLIST_FAILED,
	IAP_STARTED,
	IAP_CANCELED,
	IAP_FAILED,
	IAP_VALIDATE,
	IAP_VALIDATION_SUCCESS,
	IAP_VALIDATION_FAILED,		
	IAP_SUCCESS,
	IAP_FATAL_ERROR,	
	BUY_CURRENCY_PACK,
	BUY_CURRENCY_PACK_SUCCESS,
	BUY_CURRENCY_PACK_FAIL,
	SUMMONING_CRYSTAL_PURCHASE_FAIL,
	SUMMONING_CRYSTAL_PURCHASED,
	HERO_SLOT_STORE_PURCHASE,
	HERO_SLOT_STORE_PURCHASE_SUCCESS,
	HERO_SLOT_STORE_PURCHASE_FAIL,
	SUMMON_SLOT_PURCHASE_START,
	SUMMON_SLOT_PURCHASE_SUCCESS,
	SUMMON_SLOT_PURCHASE_FAILED,	
	INBOX_MSG_CLAIMED,
	INBOX_MSG_DELETED,
	SUMMON_HERO_START,
	SUMMON_HERO_SPEEDUP_PRESSED,
	SUMMON_HERO_SPEEDUP_RUBIES,
	SUMMON_HERO_SPEEDUP_ADVERT,
	HERO_ADDED,
	HERO_SOLD,
	HERO_EVOLVED,	
	PLAYER_TOO_MANY_HEROES,	
    TRAIN_HERO_SUCCESS,
    TRAIN_HERO_FAIL,
	NAME_SELECT,
	FB_LOGIN_RESULT,
	FACEBOOK_UPGRADE,
	FACEBOOK_UPGRADE_FAILED_ALREADY_BOUND,
	FACEBOOK_UPGRADE_FAILED_OTHER,
	MFI_GAME_CONTROLLER_STATUS_CHANGE,
	EMOTE,
	EMAIL_SUPPORT,
	VISIT_FRIENDS,
	VISIT_INBOX,
	VISIT_SUMMON_HERO_PAGE,
	VISIT_BUY_CRYSTALS_PAGE,
	VISIT_LEADERBOARDS,
	VISIT_PRIZES,
	VISIT_BANK,	
	VISIT_GUILD,
	VISIT_SETTINGS,
	VISIT_CREDITS,
	VISIT_NAME_CHANGE,
	VISIT_MORE_APPS,
	VISIT_EVERYPLAY,
	VISIT_MAP,
	VISIT_SEARCH_GUILD,
	VISIT_OPTIONS,
	VISIT_LOADOUT_TAB,
    VISIT_TRAIN_TAB,
    VISIT_EVOLVE_TAB,
    VISIT_SELL_TAB,
    VISIT_BUY_SLOTS_TAB,   
	LOG_EXCEPTION,
	LOG_ERROR,
	/// <summary>
	/// The mixed-case members from here on still continue the same count; the casing does not
	/// change how they are numbered.
	/// </summary>
	FacebookSwitchAccount,
	GUILD_INFO,
	HeroButtonTapped,
	HeroSlotStoreOpened,
	SHOW_MENU,
	/// <summary>
	/// Second spellings callers use; each takes a value of its own after the last member, so
	/// ToString gives the name the caller logged.
	/// </summary>
	AchievementsPanelOpened,
	AchievementRewardClaimed,
	AchievementSkipped,
	AchievementCouldNotBeSkipped,
	GUILD_JOIN_REQUEST,
	IAPGetDefinitionsFailure,
	IAPPurchasingProduct,
	IAPPurchaseCancelled,
	IAPPurchaseFailure,
	IAPVerifyingProductTransaction,
	IAPVerifyingProductTransactionSuccess,
	IAPVerifyingProductTransactionFailure,
	IAPPurchaseSuccess,
	IAPPurchaseFatalError,
	storeConfirm,
	storePurchaseCompleted,
	storePurchaseFailed,
	PurchaseSummonCrystalFailed,
	PurchaseSummonCrystalCompleted,
	addSlotConfirm,
	addSlotSuccess,
	addSlotFail,
	Store_Opened,
	SlotPurchaseTapped,
	SlotPurchased,
	SlotPurchaseFailed,
	StartCrystalCook,
	SlotRushUsed,
	FinishCrystalCook,
	CrystalCookTimeChange,
	HeroSold,
	Hero_Evolved,
	TooManyHeroesOptionTapped,
	NameChanged,
	FacebookLogin,
	Facebook_Upgrade,
	Facebook_UpgradeError,
	PLAYER_EMOTE,
	CLICKED_EMAIL_SUPPORT,
	presentStore,
	SummoningMenuOpened,
	VisitSummonHeroPage,
	LeaderboardsViewed,
	Rewards_Opened,
	SettingsOpened,
	VisitCreditsPage,
	ChangeNameSettingsButtonTapped,
	CLICKED_MORE_APPS,
	EveryPlay,
	VisitMap,
	ViewGuildFinder,
	Viewed_Decks,
	Viewed_Train,
	Viewed_Evolve,
	Viewed_Sell,
	WaitSpinnerTimeout,
	ExceptionOccured,
	ErrorOccured,
}

/// <summary>
/// Values are implicit except for the aliases. For example, INTRODUNGEON_INTRO_1_POPUP is 0 and
/// TRAINING_PRESS_TRAINING_BUTTON is 49. Both training error aliases equal 49, and
/// TRAINING_TUTORIAL_COMPLETE follows as 50, with no gap.
/// </summary>
public enum TutorialAnalyticSteps
{
	INTRODUNGEON_INTRO_1_POPUP,
	/// <summary>
	/// Obsolete steps still hold their numbers, so every later step keeps its value. Deleting one
	/// would shift all later steps down by one. Using one only raises a compiler warning.
	/// </summary>
	[Obsolete]INTRODUNGEON_INTRO_2_POPUP,
	INTRODUNGEON_GACHA_PULL,
	INTRODUNGEON_INTRO_3_POPUP,
	INTRODUNGEON_GACHA_PULL_SCREEN,
	INTRODUNGEON_GACHA_PULL_CONTINUE_CLICKED,
	INTRODUNGEON_MOVEMENT_POPUP,
	INTRODUNGEON_GOAL_POPUP,
	INTRODUNGEON_POI_POPUP,
	INTRODUNGEON_PRE_COMBAT_POPUP,
	INTRODUNGEON_POST_COMBAT_POPUP,
	INTRODUNGEON_THROWABLE_POPUP,
	INTRODUNGEON_THROWABLE_PICKED_UP_POPUP,
	INTRODUNGEON_THROWABLE_SKIPPED,
	INTRODUNGEON_CHEST_POPUP,
	INTRODUNGEON_CHEST_OPENED,
	INTRODUNGEON_CHEST_SKIPPED,
	[Obsolete]INTRODUNGEON_SPECIAL_ATTACK_POPUP,
	[Obsolete]INTRODUNGEON_FINAL_STRETCH_POPUP,
	INTRODUNGEON_DESTROY_SPIRE_POPUP,
	[Obsolete]INTRODUNGEON_TALK_POPUP,
	[Obsolete]INTRODUNGEON_NPC_DIALOGUE,
	[Obsolete]INTRODUNGEON_EXIT_PORTAL_POPUP,
	INTRODUNGEON_EXIT_PORTAL_REACHED,
	SELECT_NAME_PANEL_OPENED,
	SELECT_NAME_PANEL_NAME_PICKED,
	SUMMON_INTRO_OPEN_SUMMON_HEROES_PANEL,
	SUMMON_HEROES_PANEL_OPENED,
	SUMMON_DRAG_CRYSTAL_FINISHED,
	SUMMON_SPEEDUP_PANEL_OPENED,
	SUMMON_HERO_INITIATED,
	SUMMON_GACHA_PULL_FINISHED,
	SUMMON_ERROR_STATE_NO_CRYSTALS_OR_SLOTS,
	SUMMON_CLOSE_SUMMON_HEROES_PANEL,
	SUMMON_HERO_TUTORIAL_COMPLETE,
	LOADOUT_INTRO_OPEN_HEROES_PANEL,
	LOADOUT_HEROES_PANEL_OPENED,
	LOADOUT_DRAG_NEW_HERO_TO_LEAD_SLOT_FINISHED,
	LOADOUT_DRAG_OLD_HERO_TO_SECONDARY_SLOT_FINISHED,
	LOADOUT_ERROR_NOT_ENOUGH_HEROES,
	LOADOUT_TUTORIAL_COMPLETE,
	ENTER_DUNGEON_PRESS_PLAY,
	ENTER_DUNGEON_SELECT_STAGE1,
	ENTER_DUNGEON_SELECT_PLAY_STAGE,
	ENTER_DUNGEON_COMPLETE,
	TRAINING_INTRO_OPEN_HEROES_PANEL,
	TRAINING_HEROES_PANEL_OPENED,
	TRAINING_OPENED_TRAINING_TAB,
	TRAINING_DRAG_HERO_FINISHED,
	TRAINING_PRESS_TRAINING_BUTTON,
	/// <summary>
	/// Both training errors share the press-button value, so a logged error step reads the same as
	/// a button press.
	/// </summary>
	TRAINING_ERROR_TRAINING_FAILED = TRAINING_PRESS_TRAINING_BUTTON,
	TRAINING_ERROR_BUTTON_DISABLED = TRAINING_PRESS_TRAINING_BUTTON,
	TRAINING_TUTORIAL_COMPLETE,
	TUTORIAL_END_INTRO_GO_FORTH,
	TUTORIAL_END_UPGRAGE_FACEBOOK_PANEL,
	TUTORIAL_END_UPGRADE_FACEBOOK_PANEL_SKIPPED,
	TUTORIAL_END_COMPLETE_GUEST,
	/// <summary>
	/// Guest and Facebook completion are both 54, so a logged value cannot tell the two endings
	/// apart. INBOX_WORLD_ENTERED continues at 55.
	/// </summary>
	TUTORIAL_END_COMPLETE_FACEBOOK = TUTORIAL_END_COMPLETE_GUEST,
	INBOX_WORLD_ENTERED,
	INBOX_OPEN_INBOX,
	INBOX_COLLECT,
	INBOX_CLOSE_STORE,
	INBOX_CALL_TO_ACTION,
	INBOX_COMPLETE,
	DefeatedBoss,
	FB_ACCEPT_UPGRADE_PANEL,
	FacebookAutoLogin,
	/// <summary>
	/// Second spellings the tutorials use; each takes a number of its own after the last step, so
	/// the step logs under the name its caller used.
	/// </summary>
	Intro_1,
	Intro,
	Intro_2,
	GachaPull,
	Intro_3,
	GachaDisplayPopup,
	GachaPullHUD,
	GachaPullScreenshotFinish,
	GachaSkipped,
	GachaPopupPullFinished,
	Movement,
	Goal,
	Poi,
	PreCombat,
	BattlePre,
	PostCombat,
	BattlePost,
	Throwable,
	GearIntro,
	ThrowablePickedUp,
	GearInventoryEmpty,
	ThrowableSkipped,
	GearSkip,
	Chest,
	ChestIntro,
	ChestOpened,
	ChestSkipped,
	ChestSkip,
	SpecialAttack,
	FinalStretch,
	DestroySpire,
	VortexIntro,
	Talk,
	ReachTheEnd,
	Finish,
	TutorialComplete,
	EnteredName,
	FreeSummonTutorialOpenSummonHeroesPanelPopup,
	FreeSummonTutorialOpenedSummonHeroesPanel,
	FreeSummonTutorialDraggedCrystalIntoSlot,
	FreeSummonTutorialEnteredAlsoPopup,
	FreeSummonTutorialSummonHeroPressed,
	FreeSummonTutorialCompletedCrystalMorph,
	FreeSummonTutorialErrorNoCrystalAfterDroppingCrystalInSlot,
	FreeSummonTutorialOpenedCloseHeroesPanel,
	FreeSummonTutorialFinished,
	DECK_TUTORIAL_BASIC_STARTED,
	DECK_TUTORIAL_BASIC_MENU_OPENED,
	DECK_TUTORIAL_BASIC_FIRST_HERO_SET,
	DECK_TUTORIAL_BASIC_SECOND_HERO_SET,
	DECK_TUTORIAL_BASIC_CANT_START_NO_HEROES,
	DECK_TUTORIAL_BASIC_COMPLETE,
	EnterDungeonPlayButton,
	EnterDungeonMapStageButton,
	EnterDungeonMapPlayButton,
	EnterDungeonComplete,
	TrainHeroIntro,
	TrainHeroViewIntro,
	TrainHeroMoveTo,
	TrainHeroDrag,
	TrainHeroPress,
	TrainHeroExitSucess,
	FinishMessage,
	/// <summary>
	/// This shares its name with AnalyticsEvents.FacebookLogin, but the two live in separate enums
	/// and do not collide.
	/// </summary>
	FacebookLogin,
	FacebookFinish,
	InboxPrecursorViewed,
	InboxContentsViewed,
	InboxContentsCollected,
	InboxCompleted,
}

/// <summary>
/// MENU is 0 and DEATH is 1. GameMenu and Panel are aliases of these two, not new values.
/// </summary>
public enum DungeonQuitLocation
{
	MENU,
	DEATH,
	GameMenu = MENU,
	Panel = DEATH
}

/// <summary>
/// The eight locations run from 0 for ACHIEVEMENT_PANEL to 7 for SUMMON_HEROES_PANEL. Appending
/// keeps the existing numbers, while inserting a member shifts them.
/// </summary>
public enum VisitBankLocation
{
	ACHIEVEMENT_PANEL,
	BUY_SLOTS_TAB,
	CURRENCY_BAR,
	DEATH_PANEL,
	HERO_LOADOUT_CURRENCY_BAR,
	INBOX_PANEL,
	PURCHASE_CRYSTALS_PANEL,
	SUMMON_HEROES_PANEL
}

public enum FacebookUpgradeLocation
{
	/// <summary>
	/// DUNGEON_COMPLETE is 0, so it is also the default value of this enum.
	/// </summary>
	DUNGEON_COMPLETE,
	GAME_MENU,
	/// <summary>
	/// Anywhere but the game menu, i.e. the end-of-tutorial offer.
	/// </summary>
	CharacterSelectPanel = DUNGEON_COMPLETE,
	GameMenuPanel = GAME_MENU
}

public enum HeroSlotStoreOpenedLocation
{
	TOO_MANY_HEROES_PANEL,
	HERO_MANAGEMENT_PANEL,
	/// <summary>
	/// Both aliases map onto the two uppercase members, so only the values 0 and 1 exist.
	/// </summary>
	Out_Of_Heroes_Popup = TOO_MANY_HEROES_PANEL,
	HeroSelectP1Panel = HERO_MANAGEMENT_PANEL
}

/// <summary>
/// GoldAlert and SummonPanel are new values, 4 and 5, after INVALID at 3. MainMenu aliases
/// MAP_PANEL at 0, and SummonHero aliases SUMMON_HERO at 2.
/// </summary>
public enum TooManyHeroesLocation
{
	MAP_PANEL,
	RUSH_SUMMON_HERO,
	SUMMON_HERO,
	INVALID,
	GoldAlert,
	SummonPanel,
	MainMenu = MAP_PANEL,
	SummonHero = SUMMON_HERO
}

/// <summary>
/// Ad positions numbered 0 to 2, with BannerBottom as the default.
/// </summary>
public enum FlurryAdPlacement
{
	BannerBottom,
	BannerTop,
	FullScreen
}

/// <summary>
/// This is a value type, so it is copied on assignment or when passed by value. An unset instance
/// has heroId, sellValue and level all equal to 0.
/// </summary>
public struct HeroSoldContainer
{
	public int heroId;
	public int sellValue;
	public int level;
}

/// <summary>
/// None is 0 and the default. The other audiences are 1 to 3.
/// </summary>
public enum FacebookSessionDefaultAudience
{
	None,
	OnlyMe,
	Friends,
	Everyone,
}

/// <summary>
/// SSO_ONLY is 0, so an unset value of this type means SSO_ONLY.
/// </summary>
public enum FacebookSessionLoginBehavior
{
	SSO_ONLY,
	SSO_WITH_FALLBACK,
	SUPPRESS_SSO
}

/// <summary>
/// The explicit values run from 0 to 4. Success aliases VALID at 3, and TakenName aliases
/// INVALID_NAME_ALREADY_EXISTS at 2. Because default(NameSelectResult) is INVALID_NAME_LENGTH, an
/// unset result reads as a length failure.
/// </summary>
public enum NameSelectResult
{
	INVALID_NAME_LENGTH = 0x00,
	INVALID_NAME_PROFANITY = 0x01,
	INVALID_NAME_ALREADY_EXISTS = 0x02,
	VALID = 0x03,
	FailedToSubmit = 0x04,
	Success = VALID,
	TakenName = INVALID_NAME_ALREADY_EXISTS
}
