/*
 * Serializable gacha pull entry with public fields. Quantity defaults to 1; the pull, hero drop
 * table and event ids default to 0.
 */
namespace Photon.MmoDemo.Common
{
    [System.Serializable]
    public sealed class GachaPullItem
    {
        public int GachaPullId;
        public int Quantity;
        public int HeroDropTableId;
        public int EventId;

        public GachaPullItem()
        {
            GachaPullId = 0;
            Quantity = 1;
            HeroDropTableId = 0;
            EventId = 0;
        }
    }
}
