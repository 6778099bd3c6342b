using System;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// A quantity of one inventory item: the contents of a premium pack, or items granted to the
    /// player.
    /// </summary>
    [Serializable]
    public class PremiumItem
    {
        public int ItemId { get; set; }

        public int Quantity { get; set; }
    }
}
