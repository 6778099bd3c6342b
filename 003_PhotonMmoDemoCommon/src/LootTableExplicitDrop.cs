/*
 * Serializable loot entry pairing an item id with a weight; defaults are id 0 and weight 1.
 */
using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class LootTableExplicitDrop
    {
        public LootTableExplicitDrop()
        {
            ItemId = 0;
            Weight = 1;
        }

        public int ItemId { get; set; }
        public int Weight { get; set; }
    }
}
