/*
 * Serializable reward entry pairing an item id with a quantity that defaults to one.
 */
using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class AchievementRewardItem
    {
        public int ItemId;
        public int Quantity;

        public AchievementRewardItem()
        {
            ItemId = 0;
            Quantity = 1;
        }
    }
}
