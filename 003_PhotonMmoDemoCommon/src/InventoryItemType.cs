namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The kinds of inventory item. A summoning crystal is a TemporaryInventoryItem (as the definitions and
    /// CrystalInfoHelper have it), also read as HeroCrystal, SummonCrystal and SummoningCrystal (SummmoningCrystal).
    /// </summary>
    public enum InventoryItemType
    {
        Crystal,
        Gold,
        PremiumMoney,
        RareSummoningCurrency,
        Consumable,
        Ruby,
        Bauble,
        CurrencySkillPoints,
        CurrencyExperiencePoints,
        TemporaryInventoryItem,
        HeroCrystal = TemporaryInventoryItem,
        SummonCrystal = TemporaryInventoryItem,
        SummoningCrystal = TemporaryInventoryItem,
        SummmoningCrystal = SummoningCrystal
    }
}
