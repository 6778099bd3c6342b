/*
 * Serializable bundle of display data for an event: an icon id, a hero id and a text localization
 * key. They default to 0, 0 and an empty string.
 */
namespace Photon.MmoDemo.Common
{
    [System.Serializable]
    public class EventInfoBundle
    {
        private int _iconId;
        private int _heroId;
        private string _locKey;

        public EventInfoBundle()
        {
            iconId = 0;
            heroId = 0;
            // Starting with string.Empty rather than null means callers can read the key without a
            // null check until something assigns null.
            textLocKey = string.Empty;
        }

        public int iconId
        {
            get { return _iconId; }
            set { _iconId = value; }
        }

        public int heroId
        {
            get { return _heroId; }
            set { _heroId = value; }
        }

        public string textLocKey
        {
            get { return _locKey; }
            set { _locKey = value; }
        }
    }
}
