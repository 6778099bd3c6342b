/*
 * Serializable reward entry naming an item id and how many of that item to grant.
 */
namespace Photon.MmoDemo.Common
{
    [System.Serializable]
    public sealed class EventRewardItem
    {
        private int _itemId;
        private int _quantity;

        public EventRewardItem()
        {
            ItemId = 0;
            // Quantity starts at 1, so a new reward grants one item unless a caller changes it.
            Quantity = 1;
        }

        public int ItemId
        {
            get { return _itemId; }
            set { _itemId = value; }
        }

        public int Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
    }
}
