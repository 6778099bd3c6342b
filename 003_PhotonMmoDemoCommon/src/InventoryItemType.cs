namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The kinds of inventory item. A summoning crystal is a TemporaryInventoryItem (as the definitions and
    /// CrystalInfoHelper have it), also read as Crystal, HeroCrystal, SummonCrystal and SummoningCrystal (SummmoningCrystal).
    /// </summary>
    public enum InventoryItemType
    {
        Gold,
        PremiumMoney,
        RareSummoningCurrency,
        Consumable,
        Ruby,
        Bauble,
        CurrencySkillPoints,
        CurrencyExperiencePoints,
        TemporaryInventoryItem,
        Crystal = TemporaryInventoryItem,
        HeroCrystal = TemporaryInventoryItem,
        SummonCrystal = TemporaryInventoryItem,
        SummoningCrystal = TemporaryInventoryItem,
        SummmoningCrystal = SummoningCrystal
    }
}
