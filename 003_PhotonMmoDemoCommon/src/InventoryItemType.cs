namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The kinds of inventory item. SummmoningCrystal is a second spelling of SummoningCrystal.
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
        HeroCrystal,
        SummonCrystal,
        SummoningCrystal,
        SummmoningCrystal = SummoningCrystal
    }
}
