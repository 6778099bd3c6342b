namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// How rare a hero is, from the most to the least common; the order is compared.
    /// </summary>
    public enum HeroRarity
    {
        Common,
        Uncommon,
        Rare,
        SuperRare,
        UltraRare
    }
}
