namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The star rating shown on a hero card.
    /// </summary>
    public enum HeroStarRating
    {
        OneStar
    }
}
