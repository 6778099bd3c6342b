/*
 * Reward bundle for a point tier, adding an event point threshold to the inherited reward lists.
 */
namespace Photon.MmoDemo.Common
{
    [System.Serializable]
    public sealed class EventTierRewardBundle : EventRewardBundle
    {
        private int _eventPointThreshold;

        public EventTierRewardBundle()
        {

        }

        /// <summary>
        /// The threshold stays 0 unless set, because the constructor assigns nothing.
        /// </summary>
        public int EventPointThreshold
        {
            get { return _eventPointThreshold; }
            set { _eventPointThreshold = value; }
        }
    }
}
