namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Values travel over the wire as numbers, so existing codes must keep their values; add new
    /// ones with unused numbers.
    /// </summary>
    public enum ReturnCode
    {
        /// <summary>
        /// Ok is 0, so an unset or default value reads as success.
        /// </summary>
        Ok = 0,
        Fatal = 1,
        /// <summary>
        /// Codes start in bands (1, 51, 101) that leave gaps; a new code placed in a gap must not
        /// reuse a number.
        /// </summary>
        ParameterOutOfRange = 51,
        InvalidApiVersion = 52,
        OperationNotSupported = 53,
        InvalidOperationParameter = 54,
        InvalidOperation = 55,
        ItemAccessDenied = 56,
        InterestAreaNotFound = 57,
        InterestAreaAlreadyExists = 58,
        /// <summary>
        /// Game-specific codes start at 101 and run without gaps up to UserBanned at 170.
        /// </summary>
        WorldAlreadyExists = 101,
        WorldNotFound = 102,
        ItemAlreadyExists = 103,
        ItemNotFound = 104,
        NotEnoughPremiumCurrency = 105,
        NotEnoughSoftCurrency = 106,
        NotEnoughReagentsToPurchase = 107,
        NotEnoughSpace = 108,
        NotHighEnoughLevel = 109,
        GlobalCooldownActive = 110,
        CooldownActive = 111,
        TargetOutOfRange = 112,
        CastActive = 113,
        CharacterExists = 114,
        NoCurrentTarget = 115,
        CharacterNotConnected = 116,
        LimitReached = 117,
        UserNotFound = 118,
        UserDoesNotMatch = 119,
        UserAlreadyConnected = 120,
        UsernameIsProfane = 121,
        InvalidHeroDefinition = 122,
        InvalidHeroInstanceId = 123,
        InvalidItemUsage = 124,
        InvalidLevelDefinition = 125,
        AchievementDataNotFound = 126,
        WriteFailed = 127,
        DataAlreadySet = 128,
        DuplicateDataAlreadyExists = 129,
        InboxMessageNotFound = 130,
        InboxMessageInvalid = 131,
        InboxMessageWriteFailed = 132,
        GuildNameEmpty = 133,
        GuildNameInvalid = 134,
        GuildNameTooLong = 135,
        GuildDescriptionEmpty = 136,
        GuildDescriptionInvalid = 137,
        GuildDescriptionTooLong = 138,
        GuildNameExists = 139,
        GuildDoesNotExist = 140,
        GuildKickError = 141,
        GuildPermissionsNeeded = 142,
        GuildFull = 143,
        GuildIsPrivate = 144,
        GuildRequestSent = 145,
        CharacterDoesNotExist = 146,
        CharacterAlreadyInGuild = 147,
        CharacterNotInGuild = 148,
        InvalidReagentForEvolution = 149,
        HeroNeedsMaxLevel = 150,
        HeroEvolutionMaxed = 151,
        RequirementsNotMet = 152,
        HeroIsMaxLevel = 153,
        TooManyHeroes = 154,
        HeroIsInDeck = 155,
        UserNeedsToAuthorizeTransaction = 156,
        TransactionNotFound = 157,
        TransactionClosed = 158,
        TransactionVerificationFailed = 159,
        GuildNameProfane = 160,
        GuildDescriptionProfane = 161,
        PurchaseNotAllowed = 162,
        GuildMustHaveAdmin = 163,
        GuildCreateError = 164,
        ServicesDown = 165,
        DeckUpdateFailed = 166,
        SummonSlotUnavailable = 167,
        MaxHeroSlotsReached = 168,
        InvalidDeckIndex = 169,
        UserBanned = 170,
    }
}
